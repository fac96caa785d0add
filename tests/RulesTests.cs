/*
 * Checks the client rules the panels rely on, without a running table. It reads packets built like
 * the transport's back through JSONArray, JSON_Object and SimpleJSON, and decodes requests written
 * by JSON_Object. It checks how HistoryManager reports the round's highest bet and its blinds, and
 * how Utility names hand categories and fills the strength meter. NewPacket builds each packet by
 * reaching Packet's non-public constructor through reflection. The history test works on a shared
 * singleton, so it clears it before and after; the hand test adds a component to a new GameObject
 * and calls EngineLoop.Reset in finally.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using BestHTTP.JSON;
using BestHTTP.SocketIO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules of the game's own classes that the panels rest on: packet reading (JSONArray,
    /// JSON_Object, SimpleJSON), the hand's bet history, and the hand category names.
    /// </summary>
    public class RulesTests
    {
        [Fact]
        public void PacketsReadAsThePanelsReadThem()
        {
            // An ack is [response]: the panels read index 0, in the org.json style or SimpleJSON's.
            Packet login = NewPacket("[{\"status\":\"success\",\"message\":\"Login successful.\","
                + "\"result\":{\"id\":\"player1\",\"username\":\"demo_user\",\"chips\":100000}}]", false);
            // An ack's first element is the response object's JSON text. getString(0) hands it to
            // JsonUtility, which fills the generic response and its typed result.
            PokerEventResponse<PlayerLoginResponse> loginResponse =
                JsonUtility.FromJson<PokerEventResponse<PlayerLoginResponse>>(new JSONArray(login.ToString()).getString(0));
            Assert.Equal("success", loginResponse.status);
            Assert.Equal("demo_user", loginResponse.result.username);
            Assert.Equal(100000, loginResponse.result.chips);
            // Reading past the end gives null rather than throwing, so a one-element ack has
            // nothing at index 1.
            Assert.Null(new JSONArray(login.ToString()).getString(1));

            // The message holds escaped quotes and a newline. The check below shows that
            // SimpleJSON's ToString escapes them again, so JsonUtility gets back the exact text.
            Packet refused = NewPacket("[{\"status\":\"fail\",\"message\":\"Say \\\"no\\\"\\n\",\"result\":null}]", false);
            SimpleJSON.JSONNode node = SimpleJSON.JSON.Parse(refused.ToString());
            Assert.Equal("Say \"no\"\n", JsonUtility.FromJson<PokerEventResponse>(node[0].ToString()).message);
            // The lobby stops on a result that is missing or null.
            Assert.Equal("null", new JSON_Object(node[0].ToString()).getString("result"));
            Assert.Null(new JSON_Object(node[0].ToString()).getString("nothing"));

            // A table event is ["Event", roomId, payload]: index 1 is the room's id, index 2 the payload
            // (an object's JSON text, or a plain string's value).
            Packet info = NewPacket("[\"PlayerInfo\",\"room1\",{\"id\":\"p2\",\"playerName\":\"Bob\",\"chips\":250,\"seatIndex\":3}]", true);
            JSONArray infoArgs = new JSONArray(info.ToString());
            Assert.Equal("room1", infoArgs.getString(1));
            JSON_Object seat = new JSON_Object(infoArgs.getString(2));
            Assert.Equal("Bob", seat.getString("playerName"));
            // Values come back typed: chips through getLong as a number, while seatIndex through
            // getString gives its digits as text, 3 becoming "3".
            Assert.Equal(250, seat.getLong("chips"));
            Assert.Equal("3", seat.getString("seatIndex"));
            // A plain string payload at index 2 comes back as its bare value, without quotes.
            Assert.Equal("Blinds 10/20", new JSONArray(NewPacket("[\"BlindLevelUpdated\",\"room1\",\"Blinds 10/20\"]", true).ToString()).getString(2));

            // A tip: the event name removed, the payload is at index 1.
            Packet tip = NewPacket("[\"Tip\",\"room1\",{\"playerId\":\"p2\",\"chips\":25}]", true);
            // RemoveEventName(false) drops the event name, which moves the room id to index 0 and
            // the payload to index 1.
            JSON_Object tipArgs = new JSONArray(tip.RemoveEventName(false)).getJSONObject(1);
            Assert.Equal("p2", tipArgs.getString("playerId"));
            Assert.Equal(25, tipArgs.getLong("chips"));

            // A request: what JSON_Object writes is what the emit decodes.
            JSON_Object message = new JSON_Object();
            message.put("message", "hi <all>");
            JSON_Object request = new JSON_Object();
            request.put("roomId", "room1");
            request.put("chips", 25L);
            request.put("isLimitGame", true);
            request.put("message", message);
            request.put("profilePic", new byte[] { 1, 2, 3 });
            // Json.Decode turns the written request into nested dictionaries, the form the emit
            // sends.
            Dictionary<string, object> sent = (Dictionary<string, object>)Json.Decode(request.toString());
            Assert.Equal("room1", sent["roomId"]);
            // Json.Decode reads numbers as doubles, so the long 25 comes back as 25.0.
            Assert.Equal(25.0, sent["chips"]);
            Assert.Equal(true, sent["isLimitGame"]);
            Assert.Equal("hi <all>", ((Dictionary<string, object>)sent["message"])["message"]);
            // The byte array is written as a single string, not as a JSON list.
            Assert.Equal("AQID", sent["profilePic"]);
        }

        [Fact]
        public void HistoryGivesTheHighestBetOfTheRoundAndEachBlindOnce()
        {
            // HistoryManager is one shared instance. The test clears it first, and again in
            // finally, so other tests never see these entries.
            HistoryManager history = HistoryManager.GetInstance();
            history.ResetHistory();
            try
            {
                history.AddHistory("a", "Ann", PokerGameRound.Preflop, 5, 5, PokerPlayerAction.SmallBlind, false);
                history.AddHistory("b", "Bob", PokerGameRound.Preflop, 10, 10, PokerPlayerAction.BigBlind, false);
                // After blinds of 5 and 10, the highest total in the round is 10.
                Assert.Equal(10, history.GetMinBetAmountInCurrentRound(PokerGameRound.Preflop));
                history.AddHistory("a", "Ann", PokerGameRound.Preflop, 25, 30, PokerPlayerAction.Bet, true);
                history.AddHistory("b", "Bob", PokerGameRound.Preflop, 20, 30, PokerPlayerAction.Call, false);
                history.AddHistory("a", "Ann", PokerGameRound.Flop, 0, 0, PokerPlayerAction.Call, false);
                // The bet and the call both reach a total of 30, so 30 is the preflop highest. The
                // flop entry of 0 and the turn, which has no entries, both give 0.
                Assert.Equal(30, history.GetMinBetAmountInCurrentRound(PokerGameRound.Preflop));
                Assert.Equal(0, history.GetMinBetAmountInCurrentRound(PokerGameRound.Flop));
                Assert.Equal(0, history.GetMinBetAmountInCurrentRound(PokerGameRound.Turn));

                // Blind lookups are kept per round, so the preflop small blind is not found on the
                // flop.
                Assert.True(history.HasAnyHistoryOfAction(PokerPlayerAction.SmallBlind, PokerGameRound.Preflop));
                Assert.False(history.HasAnyHistoryOfAction(PokerPlayerAction.SmallBlind, PokerGameRound.Flop));
                Assert.False(history.HasAnyHistoryOfAction(PokerPlayerAction.Allin, PokerGameRound.Preflop));

                history.ResetHistory();
                Assert.Equal(0, history.GetMinBetAmountInCurrentRound(PokerGameRound.Preflop));
                Assert.False(history.HasAnyHistoryOfAction(PokerPlayerAction.BigBlind, PokerGameRound.Preflop));
            }
            finally
            {
                history.ResetHistory();
            }
        }

        [Fact]
        public void HandNamesGiveTheirRankAndMeterFill()
        {
            string[] names =
            {
                "High Card", "Pair", "Two Pair", "Three of a Kind", "Straight", "Flush", "Full House",
                "Four of a Kind", "Straight Flush", "Royal Flush"
            };
            try
            {
                // Utility is a MonoBehaviour, so it is added to a new GameObject rather than
                // constructed. EngineLoop.Reset in finally runs even when an assert fails.
                Utility utility = new GameObject("Utility").AddComponent<Utility>();
                for (int i = 0; i < names.Length; i++)
                {
                    Assert.Equal(names[i], utility.GetHandRank(names[i]));
                    // Names match regardless of case but come back in the listed form.
                    Assert.Equal(names[i], utility.GetHandRank(names[i].ToLowerInvariant()));
                    // The meter fill is the category's position divided by ten, compared to five
                    // decimal places. High Card at index 0 gives 0.1, and Royal Flush at index 9
                    // gives 1.0.
                    Assert.Equal((i + 1) / 10f, utility.GetHandRankStrengthMeterValue(names[i]), 5);
                }
                // An unknown name passes through unchanged and fills nothing; null also gives 0.
                Assert.Equal("No hand", utility.GetHandRank("No hand"));
                Assert.Equal(0f, utility.GetHandRankStrengthMeterValue("No hand"));
                Assert.Equal(0f, utility.GetHandRankStrengthMeterValue(null));
            }
            finally
            {
                EngineLoop.Reset();
            }
        }

        /// <summary>A packet as the transport makes it: the payload is JSON-encoded from the decoded values.</summary>
        private static Packet NewPacket(string json, bool isEvent)
        {
            // The JSON is decoded and encoded again, so the payload text is in Json.Encode's own
            // form, as a received packet's would be. The second argument marks the packet as an
            // event.
            object[] args = { Json.Encode(Json.Decode(json)), isEvent };
            // Packet's constructor is not public, so it is reached by reflection, with the payload
            // and the event flag as its arguments.
            return (Packet)Activator.CreateInstance(typeof(Packet), BindingFlags.Instance | BindingFlags.NonPublic, null, args, null);
        }
    }
}
