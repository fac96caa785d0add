/*
 * Plays the table's surrounding features end to end against a server through the Game harness. It
 * covers leaving a cash table, the log, chat and chips buttons, a sit-and-go from rising blinds to
 * its winner panel, and pausing and resuming mid-hand. It also covers the room notices,
 * RevertPoint, side-pot payouts and another player leaving. Each test builds its own Game in a
 * using block and seats the player. It then taps controls by name through Run or pushes server
 * events through Emit, ticking until the UI reaches the state it checks. The helpers build winner
 * JSON, find seat indexes, and read the shown bets, stacks and side-pot badges as short strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.SocketIO;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rest of the table: leaving, the log, chat and chips buttons,
    /// the server's notices with side pots, the sit-and-go's blinds and winner panel, pause and resume.
    /// </summary>
    public class TableNoticeTests
    {
        [Fact]
        public void LeaveAsksThenReturnsTheTableChipsToTheBalance()
        {
            using (Game game = new Game())
            {
                game.SitAtCashTable();
                TexasGameManager table = game.UI.texasGamePanel;
                // Sitting with the default buy-in of 50 leaves 100,000 - 50 = 99,950 in the
                // balance.
                Assert.Equal(99950, Constants.Player.PlayerInfo.chips);

                game.Run("tap TexasGameManager.btnLobby");
                Assert.Equal("You will be redirected to lobby. Are you sure?", game.UI.txtConfirmation.text);
                // Answering no closes the prompt and keeps the table open.
                game.Run("tap UIManager.OnConfirmationNoButtonTap");
                game.Tick(0.5f);
                Assert.True(table.gameObject.activeSelf);

                // Run executes both taps in order, so the yes answer goes to the prompt the lobby
                // button has just raised.
                game.Run("tap TexasGameManager.btnLobby", "tap UIManager.OnConfirmationYesButtonTap");
                game.TickUntil(() => game.UI.lobbyPanel.gameObject.activeSelf);
                // The client gives the 50 back itself, before the lobby's profile answer.
                Assert.False(table.gameObject.activeSelf);
                Assert.Equal("100,000", game.UI.lobbyPanel.txtTotalChips.text);
                game.Tick(0.5f);
                // Half a second later, the stored PlayerInfo balance agrees with the shown text.
                Assert.Equal(100000, Constants.Player.PlayerInfo.chips);
            }
        }

        [Fact]
        public void LogAndChatButtonsToggleTheirPanelsAndChipsOpensTheRequest()
        {
            using (Game game = new Game())
            {
                game.SitAtCashTable();
                TexasGameManager table = game.UI.texasGamePanel;
                // btnLog toggles the history panel, and both message buttons toggle the same chat
                // panel. Each button is tapped twice to show that the second tap hides the panel
                // again.
                foreach (string button in new[] { "btnLog", "btnMessage", "btnMessage2" })
                {
                    GameObject panel = button == "btnLog" ? table.historyPanel.gameObject : table.chatPanel.gameObject;
                    game.Run("tap TexasGameManager." + button);
                    Assert.True(panel.activeSelf, button);
                    game.Run("tap TexasGameManager." + button);
                    Assert.False(panel.activeSelf, button);
                }

                game.Run("tap TexasGameManager.btnChips");
                // The chips button opens the in-app panel.
                Assert.True(game.UI.inAppPanel.gameObject.activeSelf);
            }
        }

        [Fact]
        public void SitAndGoBlindsRiseAndTheWinnerPanelShowsThePlacesThenLeaves()
        {
            using (Game game = new Game())
            {
                game.Login();
                // The player's picture, so the winner panel has one to download.
                bool saved = false;
                // UpdateProfile sends the ttt texture as the picture, and the callback sets saved
                // once the server answers. This gives the winner row's image check below a picture
                // to match.
                PokerAPIManager.Instance.UpdateProfile("Demo", "User", "demo_user@example.com", "demo_user", "9876543210",
                    "Male", game.UI.ttt, true, (socket, packet, args) => saved = true);
                game.TickUntil(() => saved);

                // Turning on the sit-and-go toggle lists the tournaments, and the seat tap waits
                // until that loading ends.
                game.Run("set LobbyPanel.toggleSngTournament on");
                game.TickUntil(() => !game.UI.IsLoadingSomething);
                game.Run("tap SngTournamentPanel.btnSeat");
                TexasGameManager table = game.UI.texasGamePanel;
                game.TickUntil(() => table.GetOwnPlayer() != null);
                // A tournament table shows no tip button.
                Assert.False(table.btnTip.gameObject.activeSelf);
                // The run command seats a second player so the tournament can start.
                game.Run("seat bob 30");

                // Three folds, then the fourth hand starts with the blinds doubled.
                Func<TableMessageTextObject> blindMessage = () =>
                    UnityEngine.Object.FindObjectsOfType(typeof(TableMessageTextObject)).Cast<TableMessageTextObject>().FirstOrDefault();
                for (int hand = 0; hand < 3; hand++)
                {
                    // Each fold waits up to 30 seconds for the player's turn, so three hands pass
                    // without the player contesting them.
                    game.TickUntil(() => table.betPanel.gameObject.activeSelf, 30);
                    game.Run("tap BetPanel.btnFold");
                }
                game.TickUntil(() => blindMessage() != null, 30);
                Assert.Equal("Blinds are now 20/40.", blindMessage().txtMessage.text);

                // All in until bob is out.
                TournamentWinnerPanel winners = game.UI.tournamentWinnerPanel;
                while (!winners.gameObject.activeSelf)
                {
                    // Each pass waits for either the winner panel or the player's turn. On a turn,
                    // the slider is pushed to its maximum and raised, putting every chip in, until
                    // the panel appears.
                    game.TickUntil(() => winners.gameObject.activeSelf || table.betPanel.gameObject.activeSelf, 60);
                    if (table.betPanel.gameObject.activeSelf)
                    {
                        table.betPanel.sliderRaise.value = table.betPanel.sliderRaise.maxValue;
                        game.Run("tap BetPanel.btnRaise");
                    }
                }

                // Rows are read from the content parent's children in order, so first place comes
                // first.
                TournamentWinnerObj[] rows = winners.contentParent.Cast<Transform>().Select(t => t.GetComponent<TournamentWinnerObj>()).ToArray();
                // Each row joins rank, name, percentage and chips: first place is shown with 50%
                // and 300, second with 30% and 180.
                Assert.Equal(new[] { "1.|demo_user|50%|300", "2.|bob|30%|180" },
                    rows.Select(r => r.txtRank.text + "|" + r.txtName.text + "|" + r.txtPercentage.text + "|" + r.txtChips.text));
                // The picture is awaited: the first row's sprite must exist and match the uploaded
                // texture's width.
                game.TickUntil(() => rows[0].imgPic.sprite != null && rows[0].imgPic.sprite.texture.width == game.UI.ttt.width);
                // Shown again: the new rows replace the old.
                game.Emit("TournamentFinished", "{\"winner\":[{\"playerName\":\"bob\",\"winningPer\":30,\"amount\":180}]}");
                // The event names one winner and exactly one child remains, so neither of the two
                // earlier rows is left.
                Assert.Single(winners.contentParent.Cast<Transform>());

                game.Run("tap TournamentWinnerPanel.btnClose");
                // Closing returns to the lobby, and the chip check waits until the lobby's loading
                // ends.
                game.TickUntil(() => game.UI.lobbyPanel.gameObject.activeSelf && !game.UI.IsLoadingSomething);
                Assert.False(table.gameObject.activeSelf);
                Assert.False(winners.gameObject.activeSelf);
                game.Tick(0.5f);
                // 100,000 - 100 buy-in + 300 first place.
                Assert.Equal("100,200", game.UI.lobbyPanel.txtTotalChips.text);
            }
        }

        /// <summary>
        /// Pause clears the bets, resume replays them with the server's stacks. On the flop, right
        /// after the player's bet, the replay shows only this round's bet (not the blinds) and the
        /// board stays dealt.
        /// </summary>
        [Fact]
        public void PauseClearsTheBetsAndResumeReplaysOnlyThisRoundsBets()
        {
            using (Game game = new Game())
            {
                PokerPlayer own = game.SitAtCashTable(500);
                TexasGameManager table = game.UI.texasGamePanel;
                // The blinds are posted while paused: the replay on resume does not add them again.
                game.Run("pause");
                PokerPlayer bob = game.SeatBob();
                game.TickUntil(() => table.betPanel.gameObject.activeSelf);
                // The 0.3-second wait lets the replay settle before the bets are read.
                game.Run("resume", "wait 0.3");
                string before = Bets(own, bob);
                // Both seats posted 10: the player's 500 leaves 490, and the other seat's 1000
                // leaves 990.
                Assert.Equal("10/490 10/990", before);

                game.Run("pause");
                // Pause hides each seat's bet badge, which is the parent of its bet text.
                Assert.False(own.txtBetAmount.transform.parent.gameObject.activeSelf);
                Assert.False(bob.txtBetAmount.transform.parent.gameObject.activeSelf);

                game.Run("resume");
                // The replay is seen when the own bet comes back; the extra 0.2 seconds covers the
                // other seat.
                game.TickUntil(() => own.BetAmount > 0);
                game.Tick(0.2f);
                // After the replay the bets and stacks equal those before the pause, so nothing
                // was counted twice.
                Assert.Equal(before, Bets(own, bob));
                Assert.True(table.betPanel.gameObject.activeSelf);

                // Whether check or call is shown depends on the amount owed, so the test taps
                // whichever one is active to close the preflop round.
                game.Run(table.betPanel.btnCheck.gameObject.activeSelf ? "tap BetPanel.btnCheck" : "tap BetPanel.btnCall");
                game.TickUntil(() => table.CurrentRound == PokerGameRound.Flop && table.betPanel.gameObject.activeSelf, 15);
                // Raising with the slider at 40 bets 40 on the flop, which leaves 490 - 40 = 450.
                table.betPanel.sliderRaise.value = 40;
                game.Run("tap BetPanel.btnRaise");
                game.TickUntil(() => own.BetAmount == 40);
                // The other seat has no flop bet yet, so its bet part is empty before the slash.
                Assert.Equal("40/450 /990", Bets(own, bob));

                game.Run("pause", "resume");
                game.Tick(0.3f);
                Assert.Equal("40/450 /990", Bets(own, bob));
                // The three flop cards stay shown after the resume.
                Assert.Equal(3, table.tableCardsList.Count(c => c.gameObject.activeSelf));
            }
        }

        /// <summary>
        /// The room closing notices; RevertPoint pays a seat back. Side pots sit at their seats after
        /// the round; each winner is paid from the pot named, a badge keeps what its payout and rake
        /// leave and hides at 0; the next hand clears them.
        /// </summary>
        [Fact]
        public void ServerNoticesShowAndRevertPointAndSidePotsPayTheSeats()
        {
            using (Game game = new Game())
            {
                game.SitAtCashTable();
                TexasGameManager table = game.UI.texasGamePanel;
                PokerPlayer bob = game.SeatBob();
                game.TickUntil(() => table.betPanel.gameObject.activeSelf);
                PokerPlayer own = table.GetOwnPlayer();
                // Seat indexes are positions in playersList, the numbers the server events below
                // carry.
                int ownSeat = Seat(table, own), bobSeat = Seat(table, bob);

                game.Emit("RoomToCloseOneHour");
                Assert.Equal("Room will be close in next one hour.", game.Message);
                // Each notice is dismissed with OK before the next one is emitted.
                game.Run("tap UIManager.OnMessageOkButtonTap");
                game.Emit("RoomToCloseHalfHour");
                Assert.Equal("Room will be close in next half hour", game.Message);
                game.Run("tap UIManager.OnMessageOkButtonTap");

                long stack = bob.BuyInAmount;
                game.Emit("RevertPoint", "{\"amount\":30,\"winnerSeatIndex\":" + bobSeat + "}");
                // RevertPoint adds its amount to the seat named by winnerSeatIndex, and the stack
                // text uses N0 grouping.
                game.TickUntil(() => bob.BuyInAmount == stack + 30);
                Assert.Equal((stack + 30).ToString("N0"), bob.txtOtherPlayerBuyinAmount.text);

                // These are the stacks before the payout, kept to check the gains below.
                long ownStack = own.BuyInAmount, bobStack = bob.BuyInAmount;

                // The badges show each side pot's amount, and the pot text shows the main pot of
                // 300, not the 1000 total.
                game.Emit("RoundComplete", "{\"roundStarted\":\"Flop\",\"cards\":[\"2S\",\"3S\",\"4S\"],\"potAmount\":1000,\"mainPot\":300," +
                    "\"sidePot\":[{\"sidePotPlayerSeatIndex\":" + ownSeat + ",\"sidePotAmount\":400}," +
                    "{\"sidePotPlayerSeatIndex\":" + bobSeat + ",\"sidePotAmount\":1300}]}");
                game.Tick(1f);
                Assert.Equal("400|1,300|300", SidePot(table, ownSeat) + "|" + SidePot(table, bobSeat) + "|" + table.txtPotAmount.text);

                // A main-pot winner who has left is passed over.
                game.Emit("GameFinished", "{\"winners\":[" + Winner("gone", "carol", 100, 5, -1, 0) + "," +
                    Winner("player1", "demo_user", 300, ownSeat, -1, 0) + "," +
                    Winner(bob.playerId, "bob", 1300, bobSeat, bobSeat, 0) + "," +
                    Winner("player1", "demo_user", 250, ownSeat, ownSeat, 50) + "]}");
                // Fifteen seconds lets the winner display run its course before the stacks are
                // read.
                game.Tick(15f);
                // The player gets 300 from the main pot and 250 from its own side pot, 550 in all.
                // The other seat gets its side pot's 1300.
                Assert.Equal(ownStack + 550, own.BuyInAmount);
                Assert.Equal(bobStack + 1300, bob.BuyInAmount);
                // The player's badge keeps 400 - 250 paid - 50 rake = 100. The other badge's 1300
                // - 1300 - 0 = 0 hides it, so it reads as empty.
                Assert.Equal("100|", SidePot(table, ownSeat) + "|" + SidePot(table, bobSeat));
                // The main-pot display is hidden once it has paid out.
                Assert.False(table.txtPotAmount.transform.parent.gameObject.activeSelf);

                game.Emit("ResetGame");
                // ResetGame hides every side-pot badge.
                Assert.DoesNotContain(table.sidePotImageList, badge => badge.gameObject.activeSelf);
            }
        }

        /// <summary>
        /// Another player's leave closes that seat and logs it; a seated player's seat buttons stay
        /// hidden, a watcher gets the freed seat's button back.
        /// </summary>
        [Fact]
        public void AnotherPlayersLeaveFreesTheSeat()
        {
            using (Game game = new Game())
            {
                game.SitAtCashTable();
                TexasGameManager table = game.UI.texasGamePanel;
                SocketManager other = OtherPlayerSitsAt(game, Constants.Poker.TableId);
                // The other connection's join reaches this table through the server, so the test
                // waits for a shown seat carrying that name.
                game.TickUntil(() => table.playersList.Any(p => p.gameObject.activeSelf && p.txtName.text == "demo_user2"));
                // GetPlayerIndexByPlayerId gives the seat index shared by playersList and
                // seatButtonsList.
                int seat = table.GetPlayerIndexByPlayerId(table.playersList.First(p => p.txtName.text == "demo_user2").playerId);

                other.Socket.Emit("LeaveRoom", new Dictionary<string, object> { { "roomId", Constants.Poker.TableId } });
                game.TickUntil(() => !table.playersList[seat].gameObject.activeSelf);
                Assert.Contains("demo_user2</color> left the table.", table.historyPanel.txtHistory.text);
                // The player is seated, so the freed seat's button stays hidden.
                Assert.False(table.seatButtonsList[seat].gameObject.activeSelf);

                // A watcher of a listed room.
                game.LeaveTable();
                // The regular-table tab lists rooms, and the test waits for the row named Texas
                // Regular.
                game.Run("tap LobbyPanel.btnRegularTable");
                game.TickUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(TableRowObject)).Cast<TableRowObject>()
                    .Any(row => row.tableProperties != null && row.tableProperties.name == "Texas Regular"));
                game.Run("tap TableRowObject.OnTableRowSelect");
                // Selecting the row enters as a watcher, with no own seat.
                game.TickUntil(() => table.gameObject.activeSelf && !game.UI.IsLoadingSomething);
                // The entered room's id is read from Constants.Poker.TableId so the other
                // connection can join the same room.
                string roomId = Constants.Poker.TableId;
                // The other connection, still logged in from the first part, joins this room with
                // 100 chips.
                other.Socket.Emit("SubscribeRoom", new Dictionary<string, object> { { "roomId", roomId }, { "chips", 100 } });
                game.TickUntil(() => table.playersList.Any(p => p.gameObject.activeSelf));
                // The watcher holds no seat, so the only shown seat is the other player's.
                seat = table.playersList.FindIndex(p => p.gameObject.activeSelf);
                Assert.False(table.seatButtonsList[seat].gameObject.activeSelf);

                other.Socket.Emit("LeaveRoom", new Dictionary<string, object> { { "roomId", roomId } });
                game.TickUntil(() => !table.playersList[seat].gameObject.activeSelf);
                // For a watcher, the freed seat's button returns and can be tapped.
                Assert.True(table.seatButtonsList[seat].gameObject.activeSelf);
                Assert.True(table.seatButtonsList[seat].interactable);
            }
        }

        #region Helpers

        /// <summary>demo_user2 on a connection of its own, seated at that room with 100 chips.</summary>
        private static SocketManager OtherPlayerSitsAt(Game game, string roomId)
        {
            // A second SocketManager is a separate connection with its own login, apart from the
            // Game's.
            SocketManager other = new SocketManager(new Uri(Constants.PokerAPI.SocketUrl));
            // The login is emitted before the subscribe on the same socket, so the seat request
            // follows it.
            other.Socket.Emit("LoginPlayer", new Dictionary<string, object> { { "AppId", "" }, { "username", "demo_user2" }, { "password", "123456" } });
            other.Socket.Emit("SubscribeRoom", new Dictionary<string, object> { { "roomId", roomId }, { "chips", 100 } });
            return other;
        }

        /// <summary>
        /// Builds one GameFinished winner: a fixed Pair hand, the seat paid, the side-pot seat it
        /// is paid from (-1 in the calls for the main pot), and rack, written as rackAmount.
        /// </summary>
        private static string Winner(string id, string name, long amount, int seat, int sidePot, long rack)
        {
            return "{\"playerId\":\"" + id + "\",\"playerName\":\"" + name + "\",\"amount\":" + amount +
                   ",\"hand\":{\"cards\":[],\"rank\":2,\"message\":\"Pair\",\"bestCards\":[]},\"winnerSeatIndex\":" + seat +
                   ",\"sidePotPlayerIndex\":" + sidePot + ",\"rackAmount\":" + rack + "}";
        }

        private static int Seat(TexasGameManager table, PokerPlayer player)
        {
            // The result is the index in playersList, or -1 if the player is not in the list.
            return table.playersList.IndexOf(player);
        }

        /// <summary>A side-pot badge's text, or "" while hidden.</summary>
        private static string SidePot(TexasGameManager table, int seat)
        {
            UnityEngine.UI.Image badge = table.sidePotImageList[seat];
            // The amount is read from the Text child under the badge.
            return badge.gameObject.activeSelf ? badge.GetComponentInChildren<UnityEngine.UI.Text>().text : string.Empty;
        }

        /// <summary>Each seat's shown bet ("" while hidden) and stack.</summary>
        private static string Bets(params PokerPlayer[] players)
        {
            // Each seat gives its bet text (empty while the badge is hidden), a slash and the
            // stack text, joined by spaces, for example 10/490 10/990.
            return string.Join(" ", players.Select(p => (p.txtBetAmount.transform.parent.gameObject.activeSelf ? p.txtBetAmount.text : string.Empty) +
                                                        "/" + p.txtOtherPlayerBuyinAmount.text));
        }

        #endregion
    }
}
