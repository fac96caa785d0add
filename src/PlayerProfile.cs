using System;

/// <summary>
/// The account details of a player at the table (PokerPlayerInfo.player), shown by the profile
/// panel when the seat's picture is tapped. Field names match the server's keys.
/// </summary>
[Serializable]
public class PlayerProfile
{
    public string id;
    public string firstname;
    public string lastname;
    public string username;
    public string email;
    public string mobile;
    public string gender;
    /// <summary>
    /// Path under the server's base URL, or a full URL when it contains "http".
    /// </summary>
    public string profilePic;
}
