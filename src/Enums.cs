/// <summary>
/// Texas Hold'em or Omaha. The name goes to the server in lower case ("texas", "omaha").
/// </summary>
public enum GameType
{
    Texas,
    Omaha
}

/// <summary>
/// Table speed; ListRooms and CreateRoom send the name ("Regular", "Fast").
/// </summary>
public enum GameSpeed
{
    Regular,
    Fast
}

public enum TournamentType
{
    CashGame,
    Sng,
    Regular
}

/// <summary>
/// A player's move. It travels to and from the server as its number, so the order is fixed.
/// </summary>
public enum PokerPlayerAction
{
    Fold,
    Check,
    Call,
    Bet,
    Allin,
    SmallBlind,
    BigBlind
}

/// <summary>
/// Betting rounds; the server names them ("Preflop", "Flop", "Turn", "River").
/// </summary>
public enum PokerGameRound
{
    Preflop,
    Flop,
    Turn,
    River
}

/// <summary>
/// A seat's state in the hand; the server sends the name.
/// </summary>
public enum PlayerStatus
{
    None,
    Playing,
    Fold,
    Allin
}

/// <summary>
/// The action picked in advance on the pre-bet buttons.
/// </summary>
public enum PreBet
{
    None,
    Check,
    Call,
    CallAny,
    Fold
}
