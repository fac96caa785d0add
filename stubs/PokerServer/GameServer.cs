// Stands in for the game's server, in the game's own process: the BestHTTP stand-in connects to it
// for its host and port, and it serves profile pictures and the profile form over HTTP on loopback
// at the same port. Accounts, rooms and tables live in memory; time passes only through Tick.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BestHTTP.SocketIO;

namespace PokerServer
{
    /// <summary>The game server stand-in.</summary>
    public partial class GameServer : IInProcessServer
    {
        #region Fields

        private readonly object sync = new object();
        private readonly string host;
        private readonly int port;
        private readonly Random random = new Random(20240601);
        private readonly AccountStore accounts = new AccountStore();
        private readonly List<Table> tables = new List<Table>();
        private readonly List<long[]> stakes = new List<long[]>();
        private readonly List<SngStake> sngStakes = new List<SngStake>();
        private readonly List<ServerConnection> connections = new List<ServerConnection>();
        private readonly HttpFront http;
        /// <summary>The connection of the player who logged in, subscribed or joined last.</summary>
        private ServerConnection lastPlayer;
        private int nextTable = 1;
        private int nextOpponent = 1;

        /// <summary>What the server keeps for one connection.</summary>
        private class ConnectionState
        {
            public Account Account;
            /// <summary>The game type of the last room list asked for (CreateRoom carries none).</summary>
            public string ListedGameType = "texas";
        }

        #endregion

        #region Start and stop

        /// <summary>Registers for host:port with the BestHTTP stand-in and listens for HTTP there.</summary>
        public GameServer(string host, int port)
        {
            this.host = host;
            this.port = port;
            Seed();
            InProcessServers.Register(host, port, this);

            try
            {
                http = new HttpFront(this, host, port);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PokerServer: no HTTP on " + host + ":" + port + ": " + e.Message);
            }
        }

        /// <summary>Unregisters and stops listening.</summary>
        public void Stop()
        {
            InProcessServers.Unregister(host, port);
            if (http != null)
            {
                http.Stop();
            }
        }

        private void Seed()
        {
            accounts.Add(new Account { Username = "demo_user", Password = "123456", Email = "demo_user@example.com", Firstname = "Demo",
                Lastname = "User", Mobile = "9876543210", Gender = "Male", Chips = 100000 });
            accounts.Add(new Account { Username = "demo_user2", Password = "123456", Email = "demo_user2@example.com", Firstname = "Second",
                Lastname = "Player", Mobile = "9876543211", Gender = "Female", Chips = 10000 });

            // Not in order: the lobby sorts them.
            stakes.Add(new long[] { 25, 50 });
            stakes.Add(new long[] { 5, 10 });
            stakes.Add(new long[] { 50, 100 });
            stakes.Add(new long[] { 10, 20 });

            sngStakes.Add(new SngStake { Buyin = 100, FirstPayOut = 300, SecondPayOut = 180, ThirdPayOut = 120, SmallBlind = 10, BigBlind = 20 });
            sngStakes.Add(new SngStake { Buyin = 500, FirstPayOut = 1500, SecondPayOut = 900, ThirdPayOut = 600, SmallBlind = 25, BigBlind = 50 });
            sngStakes.Add(new SngStake { Buyin = 1000, FirstPayOut = 3000, SecondPayOut = 1800, ThirdPayOut = 1200, SmallBlind = 50, BigBlind = 100 });

            AddTable(new Table(this, random, 9) { Name = "Texas Regular", SmallBlind = 5, BigBlind = 10, MinBuyIn = 50, MaxBuyIn = 500 });
            AddTable(new Table(this, random, 9) { Name = "Texas Limit", IsLimit = true, SmallBlind = 10, BigBlind = 20, MinBuyIn = 100, MaxBuyIn = 1000 });
            AddTable(new Table(this, random, 5) { Name = "Texas Fast", Speed = "Fast", SmallBlind = 25, BigBlind = 50, MinBuyIn = 250, MaxBuyIn = 2500 });
            AddTable(new Table(this, random, 9) { Name = "Omaha Regular", GameType = "omaha", SmallBlind = 5, BigBlind = 10, MinBuyIn = 50, MaxBuyIn = 500 });
            AddTable(new Table(this, random, 5) { Name = "Omaha Fast", GameType = "omaha", Speed = "Fast", SmallBlind = 10, BigBlind = 20, MinBuyIn = 100, MaxBuyIn = 1000 });
        }

        /// <summary>Numbers a new table and keeps it.</summary>
        private Table AddTable(Table table)
        {
            int number = nextTable++;
            table.Id = "room" + number.ToString(CultureInfo.InvariantCulture);
            table.TableNumber = (1000 + number).ToString(CultureInfo.InvariantCulture);
            tables.Add(table);
            return table;
        }

        #endregion

        #region IInProcessServer

        public void OnConnect(ServerConnection connection)
        {
            lock (sync)
            {
                connection.Tag = new ConnectionState();
                connections.Add(connection);
            }
        }

        /// <summary>A closed connection stops watching, and its player leaves the tables.</summary>
        public void OnDisconnect(ServerConnection connection)
        {
            lock (sync)
            {
                connections.Remove(connection);
                Account account = AccountOf(connection);

                foreach (Table table in tables.ToArray())
                {
                    table.Unsubscribe(connection);
                    Seat seat = account != null ? table.SeatOf(account.Id) : null;
                    if (seat != null && !connections.Any(c => AccountOf(c) == account))
                    {
                        table.Leave(seat, null);
                    }
                }

                if (lastPlayer == connection)
                {
                    lastPlayer = null;
                }
            }
        }

        public void OnEvent(ServerConnection connection, string nsp, string eventName, object[] args, Action<object[]> ack)
        {
            lock (sync)
            {
                Dictionary<string, object> data = args != null && args.Length > 0
                    ? args[0] as Dictionary<string, object>
                    : null;
                data = data ?? new Dictionary<string, object>();

                try
                {
                    Handle(connection, nsp, eventName, data, ack);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine("PokerServer: " + eventName + ": " + e);
                    Reply(ack, Fail("Something went wrong."));
                }
            }
        }

        public void Tick(float deltaSeconds)
        {
            lock (sync)
            {
                foreach (Table table in tables.ToArray())
                {
                    table.Tick(deltaSeconds);
                }
            }
        }

        #endregion

        #region Operator calls

        /// <summary>Seats a stand-in opponent at the table of the most recent player; a message for the console.</summary>
        public string SeatOpponent(string name, long chips)
        {
            lock (sync)
            {
                Table table = PlayerTable();
                if (table == null)
                {
                    return "The player is at no table.";
                }

                if (chips <= 0)
                {
                    return "Chips must be above 0.";
                }

                int index = table.FreeSeat();
                if (index < 0)
                {
                    return "Table " + table.TableNumber + " is full.";
                }

                string id = "opponent" + (nextOpponent++).ToString(CultureInfo.InvariantCulture);
                if (string.IsNullOrEmpty(name))
                {
                    name = id;
                }

                Seat seat = table.Sit(index, id, name, null, chips, 0);
                table.BroadcastPlayerInfo(seat);
                return "Seated " + name + " at table " + table.TableNumber + ", seat " + index.ToString(CultureInfo.InvariantCulture) +
                       ", with " + chips.ToString(CultureInfo.InvariantCulture) + " chips.";
            }
        }

        /// <summary>
        /// Sends an event with these arguments to every watcher of the most recent player's table, each
        /// on its namespace; when the player is at no table, to the player on "/".
        /// </summary>
        public void EmitToPlayerTable(string eventName, params object[] args)
        {
            lock (sync)
            {
                Table table = PlayerTable();
                if (table != null)
                {
                    table.Emit(eventName, args ?? new object[0]);
                }
                else if (lastPlayer != null)
                {
                    lastPlayer.Send("/", eventName, args ?? new object[0]);
                }
            }
        }

        /// <summary>Drops the most recent player's connection.</summary>
        public void DropPlayer()
        {
            ServerConnection connection;
            lock (sync)
            {
                connection = lastPlayer;
            }

            if (connection != null)
            {
                connection.Drop();
            }
        }

        private Table PlayerTable()
        {
            if (lastPlayer == null)
            {
                return null;
            }

            Table table = tables.FirstOrDefault(t => t.SubscriberOf(lastPlayer) != null);
            Account account = AccountOf(lastPlayer);
            if (table == null && account != null)
            {
                table = tables.FirstOrDefault(t => t.SeatOf(account.Id) != null);
            }

            return table;
        }

        #endregion

        #region Shared with tables and the HTTP front

        /// <summary>UpdatePlayerChips (one argument) to the account's connections on "/".</summary>
        internal void NotifyChips(Account account)
        {
            foreach (ServerConnection connection in connections.Where(c => AccountOf(c) == account).ToArray())
            {
                connection.Send("/", "UpdatePlayerChips", new Dictionary<string, object>
                {
                    { "playerId", account.Id },
                    { "chips", account.Chips }
                });
            }
        }

        internal void DropTable(Table table)
        {
            tables.Remove(table);
        }

        /// <summary>A saved picture (HTTP GET uploads/&lt;file&gt;), or null.</summary>
        internal byte[] GetPicture(string file)
        {
            lock (sync)
            {
                return accounts.GetPicture(file);
            }
        }

        /// <summary>
        /// The profile form posted over HTTP with the Authorization header "Bearer &lt;token of a login&gt;": the
        /// response object, or null when no login has that token.
        /// </summary>
        internal Dictionary<string, object> UpdateProfileFromForm(string authorization, Dictionary<string, string> fields, byte[] picture)
        {
            lock (sync)
            {
                Account account = accounts.FindByAuthorization(authorization);
                if (account == null)
                {
                    return null;
                }

                return ApplyProfile(account, key =>
                {
                    string value;
                    return fields.TryGetValue(key, out value) ? value : null;
                }, picture);
            }
        }

        private static Account AccountOf(ServerConnection connection)
        {
            ConnectionState state = connection.Tag as ConnectionState;
            return state != null ? state.Account : null;
        }

        #endregion
    }

    /// <summary>Reads values out of a decoded JSON object (Json.Decode: strings, doubles, bools); a missing key gives "", 0 or false.</summary>
    internal static class Args
    {
        public static string Str(Dictionary<string, object> data, string key)
        {
            object value;
            return data.TryGetValue(key, out value) && value != null ? Convert.ToString(value, CultureInfo.InvariantCulture) : string.Empty;
        }

        public static long Long(Dictionary<string, object> data, string key)
        {
            object value;
            return data.TryGetValue(key, out value) && value != null ? (long)Convert.ToDouble(value, CultureInfo.InvariantCulture) : 0;
        }

        public static bool Bool(Dictionary<string, object> data, string key)
        {
            object value;
            return data.TryGetValue(key, out value) && value != null && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }
    }
}
