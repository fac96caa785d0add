// Stands in for the game's server: its player accounts and the profile pictures they upload,
// kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace PokerServer
{
    /// <summary>One player's account.</summary>
    internal class Account
    {
        public string Id;
        public string Username;
        public string Email;
        public string Password;
        public string Firstname;
        public string Lastname;
        public string Mobile;
        public string Gender;
        public long Chips;
        /// <summary>A path under the server's base URL ("uploads/&lt;file&gt;"), or "" when none.</summary>
        public string ProfilePic = string.Empty;
        public string Token = string.Empty;

        /// <summary>The profile that a table sends with each seated player.</summary>
        public Dictionary<string, object> ToProfile()
        {
            return new Dictionary<string, object>
            {
                { "id", Id },
                { "firstname", Firstname },
                { "lastname", Lastname },
                { "username", Username },
                { "email", Email },
                { "mobile", Mobile },
                { "gender", Gender },
                { "profilePic", ProfilePic }
            };
        }

        /// <summary>The player object of the login and profile responses: the profile with chips, status and token.</summary>
        public Dictionary<string, object> ToPlayer()
        {
            Dictionary<string, object> player = ToProfile();
            player["chips"] = Chips;
            player["status"] = "active";
            player["token"] = Token;
            return player;
        }
    }

    /// <summary>Every account, and the saved pictures by file name.</summary>
    internal class AccountStore
    {
        #region Fields

        public const long NewAccountChips = 10000;

        private readonly List<Account> accounts = new List<Account>();
        private readonly Dictionary<string, byte[]> pictures = new Dictionary<string, byte[]>();
        private int nextId = 1;

        #endregion

        #region Methods

        /// <summary>Numbers a new account and keeps it; the caller has checked that username and email are free.</summary>
        public void Add(Account account)
        {
            account.Id = "player" + (nextId++).ToString(CultureInfo.InvariantCulture);
            accounts.Add(account);
        }

        public Account FindById(string id)
        {
            return string.IsNullOrEmpty(id) ? null : accounts.Find(a => a.Id == id);
        }

        public Account FindByUsername(string username)
        {
            return string.IsNullOrEmpty(username)
                ? null
                : accounts.Find(a => string.Equals(a.Username, username.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public Account FindByEmail(string email)
        {
            return string.IsNullOrEmpty(email)
                ? null
                : accounts.Find(a => string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The account whose login token the header value "Bearer &lt;token&gt;" carries, or null.</summary>
        public Account FindByAuthorization(string authorization)
        {
            return accounts.Find(a => a.Token.Length > 0 && "Bearer " + a.Token == authorization);
        }

        /// <summary>Keeps a PNG for the account and gives its path under the base URL.</summary>
        public string SavePicture(Account account, byte[] png)
        {
            // One file a player, the name the client's profile form gives it: the client fetches its
            // known path again after an upload.
            string file = account.Id + "_profile.png";
            pictures[file] = png;
            return "uploads/" + file;
        }

        /// <summary>A saved picture by file name, or null.</summary>
        public byte[] GetPicture(string file)
        {
            byte[] png;
            return pictures.TryGetValue(file, out png) ? png : null;
        }

        #endregion
    }
}
