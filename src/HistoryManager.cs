using System.Collections.Generic;

/// <summary>
/// The current hand's betting history: every blind and action, by round. The table reads the
/// amount to call from it and the seats check it before posting a blind twice. It is cleared
/// between hands.
/// </summary>
public class HistoryManager
{
    #region Private Data Members

    private static HistoryManager _instance;

    private List<History> _historyList = new List<History>();

    #endregion

    #region Public Methods

    public static HistoryManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new HistoryManager();
        }
        return _instance;
    }

    /// <summary>
    /// Records one action. totalBetAmount is what the player has put in during that round so far,
    /// this action included.
    /// </summary>
    public void AddHistory(string playerId, string playerName, PokerGameRound round, long betAmount,
        long totalBetAmount, PokerPlayerAction action, bool hasRaised)
    {
        History history = new History();
        history.playerID = playerId;
        history.playerName = playerName;
        history.gameRound = round;
        history.betAmount = betAmount;
        history.totalBetAmount = totalBetAmount;
        history.playerAction = action;
        history.hasRaised = hasRaised;

        _historyList.Add(history);
    }

    public bool HasAnyHistoryOfAction(PokerPlayerAction action, PokerGameRound round)
    {
        return _historyList.Exists(history => history.playerAction == action && history.gameRound == round);
    }

    /// <summary>
    /// The highest total that any player has put in during the round, the amount every player must
    /// match; 0 when nobody has bet. The callers subtract their own bet to get the amount to call.
    /// </summary>
    public long GetMinBetAmountInCurrentRound(PokerGameRound round)
    {
        long amount = 0;
        foreach (History history in _historyList)
        {
            if (history.gameRound == round && history.totalBetAmount > amount)
            {
                amount = history.totalBetAmount;
            }
        }
        return amount;
    }

    public void ResetHistory()
    {
        _historyList.Clear();
    }

    #endregion
}
