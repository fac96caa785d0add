/*
 * Serializable record of one player's betting action within a poker round.
 */
using System;

[Serializable]
public class History
{
    public string playerID;
    public string playerName;
    public PokerGameRound gameRound;
    public long betAmount;
    public long totalBetAmount;
    public PokerPlayerAction playerAction;
    public bool hasRaised;
}
