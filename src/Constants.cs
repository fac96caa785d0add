/// <summary>
/// Values shared by the panels: the logged-in player, the server's addresses and the current table.
/// The addresses are fields, so a test or the host can point them at another server.
/// </summary>
public static class Constants
{
    public static class Player
    {
        /// <summary>
        /// The logged-in player, from the login or GetProfile reply; null before login.
        /// </summary>
        public static PlayerLoginResponse PlayerInfo;
    }

    public static class PokerAPI
    {
        /// <summary>
        /// The game server. Profile picture paths ("uploads/...") are relative to it.
        /// </summary>
        public static string BaseUrl = "http://127.0.0.1:3000/";

        /// <summary>
        /// Takes the profile form with its picture (HTTP POST).
        /// </summary>
        public static string UpdateProfileUrl = BaseUrl + "player/updateProfile";

        /// <summary>
        /// UIManager's socket connection.
        /// </summary>
        public static string SocketUrl = BaseUrl + "socket.io/";
    }

    public static class Poker
    {
        public static string TableId = string.Empty;
        public static string TableNumber = string.Empty;
        public static string GameId = string.Empty;
        public static string GameNumber = string.Empty;

        /// <summary>
        /// Chips a tap on the tip button gives the dealer.
        /// </summary>
        public static long TipAmount;
    }
}
