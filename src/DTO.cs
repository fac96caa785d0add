/*
 * Plain data classes that JsonUtility fills from server JSON messages: room state, dealt and table
 * cards, player actions, round results, winners, game history, room lists, stake ranges and
 * tournament payouts. Public field names must match the JSON keys exactly. Every class here,
 * nested ones included, is marked [Serializable] so that JsonUtility populates it.
 */
using System.Collections.Generic;
using System;

//Serializable class to allow JsonUtility to properly parse the data (Set all struct instances inside this class to public)
[Serializable]
public class JoinRoomData
{

    public int id;
    public string name;
    public int smallBlind;
    public int bigBlind;
    public int minPlayers;
    public int maxPlayers;
    public int minBuyIn;
    public int maxBuyIn;

    public int dealer;
    /// <summary>
    /// TurnBet has no fields, so nothing inside the turnBet object is kept.
    /// </summary>
    public TurnBet turnBet;

    /// <summary>
    /// All five lists use PokerPlayerInfo, so a change to that type affects each of them.
    /// </summary>
    public List<PokerPlayerInfo> players;
    public List<PokerPlayerInfo> playersToRemove;
    public List<PokerPlayerInfo> playersToAdd;
    public List<PokerPlayerInfo> gameWinners;
    public List<PokerPlayerInfo> gameLosers;

    public System.Object game;

}

[Serializable]
public class TurnBet
{
}

[Serializable]
public class PokerPlayerCards
{
    public List<PlayerCards> players;

    public string smallBlindPlayerId;
    public string bigBlindPlayerId;
    public string dealerPlayerId;
    public long smallBlindChips;
    public long bigBlindChips;

    /// <summary>
    /// PlayerCards and the other nested types need [Serializable] too, or JsonUtility leaves the lists that
    /// hold them empty.
    /// </summary>
    [Serializable]
    public class PlayerCards
    {
        public string playerId;
        public List<string> cards;
    }

}

[Serializable]
public class PokerTableCards
{

    public TableCards tableCards;

    [Serializable]
    public class TableCards
    {
        public List<string> cards;
    }
}

[Serializable]
public class PlayerAction
{
    public ActionData action;
    public long playerBuyIn;

    [Serializable]
    public class ActionData
    {
        public string roomId;
        public string playerId;
        public long betAmount;
        public long buyIn;
        public PokerPlayerAction action;
        public bool hasRaised;
        public string gameRound;
    }

}

[Serializable]
public class RoundComplete
{
    public string roundStarted;
    public List<string> cards;
    public long potAmount;
    public long mainPot;
    public List<SidePot> sidePot;

    [Serializable]
    public class SidePot
    {
        public int sidePotPlayerSeatIndex;
        public long sidePotAmount;
    }
}

[Serializable]
public class PokerGameWinner
{
    public List<Winner> winners;

    [Serializable]
    public class Winner
    {
        public string playerId;
        public string playerName;
        public long amount;
        /// <summary>
        /// The winning hand reuses PokerHandStrength, so it carries cards, rank, message and best
        /// cards.
        /// </summary>
        public PokerHandStrength hand;
        public int winnerSeatIndex;
        public int sidePotPlayerIndex;
        public int rackAmount;

    }
}

[Serializable]
public class PokerHandStrength
{

    public List<string> cards;
    /// <summary>
    /// rank is a float, so fractional values in the JSON are kept.
    /// </summary>
    public float rank;
    public string message;
    public List<string> bestCards;

}

[Serializable]
public class PokerGameHistory
{
    public GameHistory gameHistory;
    public int turnTime;
    public string roomId;
    public string tableNumber;
    public string nextTurnPlayerId;

    [Serializable]
    public class GameHistory
    {
        /// <summary>
        /// Reuses PlayerAction.ActionData, so a field added there also shapes how history entries parse.
        /// </summary>
        public List<PlayerAction.ActionData> history;
        public string currentRound;
        public List<string> cards;
        public long potAmount;
    }

}

[Serializable]  //MTT Room List Response
public class MResult
{
    public string roomId;
    public string roomName;
}

[Serializable] //MTT Room List Response
public class MRootObject
{
    public List<MResult> result;
    public string message;
    public string status;
    public string statusCode;
    /// <summary>
    /// The constructor gives result an empty list, so a newly constructed instance does not start
    /// with a null list.
    /// </summary>
    public MRootObject()
    {
        result = new List<MResult>();
    }

}

[Serializable]
public class StakeResponse
{
    /// <summary>
    /// This field name must stay exactly as the JSON key is spelled; JsonUtility matches by name
    /// and would otherwise leave the list unset.
    /// </summary>
    public List<Stake> statcks;

    [Serializable]
    public class Stake
    {
        public double minStack;
        public double maxStack;
    }
}

[Serializable]
public class LobbyDetailResponse
{
    public List<Stakes> stacks;

    [Serializable]
    public class Stakes
    {
        public long buyin;
        public long firstPayOut;
        public long secondPayOut;
        public long thirdPayOut;
        public long smallBlind;
        public long bigBlind;
    }
}

[Serializable]
public class TournamentWinner
{
    /// <summary>
    /// This class is separate from PokerGameWinner.Winner despite the shared nested name; refer to
    /// it as TournamentWinner.Winner.
    /// </summary>
    public List<Winner> winner;

    [Serializable]
    public class Winner
    {
        public string playerId;
        public string playerName;
        public string playerProfile;
        public float winningPer;
        public long amount;
    }
}
