// Stands in for the game's server: its answers to the client's requests, each with the
// response shape that its reader in src/ declares. Every request is taken on any namespace.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BestHTTP.SocketIO;

namespace PokerServer
{
    public partial class GameServer
    {
        #region Dispatch

        private void Handle(ServerConnection connection, string nsp, string eventName, Dictionary<string, object> data,
            Action<object[]> ack)
        {
            switch (eventName)
            {
                case "RegisterPlayer": Register(data, ack); break;
                case "LoginPlayer": Login(connection, data, ack); break;
                case "GetProfile": GetProfile(connection, data, ack); break;
                case "ForgotPassword": ForgotPassword(data, ack); break;
                case "ChangePassword": ChangePassword(connection, data, ack); break;
                case "UpdateProfile": UpdateProfile(connection, data, ack); break;
                case "LogOutPlayer": Logout(connection, ack); break;
                case "Requestchips": RequestChips(connection, data, ack); break;
                case "GetStacks": GetStakes(ack); break;
                case "ListRooms": ListRooms(connection, data, ack); break;
                case "RoomInfo": RoomInfo(data, ack); break;
                case "CreateRoom": CreateRoom(connection, data, ack); break;
                case "SubscribeRoom": SubscribeRoom(connection, nsp, data, ack); break;
                case "JoinRoom": JoinRoom(connection, nsp, data, ack); break;
                case "LeaveRoom": LeaveRoom(connection, data, ack, false); break;
                case "UnSubscribeRoom": LeaveRoom(connection, data, ack, true); break;
                case "PlayerAction": PlayerAction(connection, data, ack); break;
                case "Chat": Chat(data, ack); break;
                case "Tip": Tip(connection, nsp, data, ack); break;
                case "UpdateAutoBuyIn": UpdateAutoBuyin(connection, data, ack); break;
                case "TournamentLobby": TournamentLobby(ack); break;
                case "JoinTournament": JoinTournament(connection, nsp, data, ack); break;
                default: Reply(ack, Fail("Unknown request " + eventName + ".")); break;
            }
        }

        private static void Reply(Action<object[]> ack, Dictionary<string, object> response)
        {
            if (ack != null)
            {
                ack(new object[] { response });
            }
        }

        private static Dictionary<string, object> Ok(string message, object result = null)
        {
            Dictionary<string, object> response = new Dictionary<string, object>
            {
                { "status", "success" },
                { "message", message }
            };
            if (result != null)
            {
                response["result"] = result;
            }

            return response;
        }

        private static Dictionary<string, object> Fail(string message)
        {
            return new Dictionary<string, object>
            {
                { "status", "fail" },
                { "message", message }
            };
        }

        /// <summary>The connection's logged-in player, else the one the request names.</summary>
        private Account PlayerOf(ServerConnection connection, Dictionary<string, object> data)
        {
            return AccountOf(connection) ?? accounts.FindById(Args.Str(data, "playerId"));
        }

        private Table FindTable(string roomId)
        {
            return tables.FirstOrDefault(t => t.Id == roomId);
        }

        /// <summary>The room that the request names, and the seat there of its player (null when either is missing).</summary>
        private Seat SeatAt(ServerConnection connection, Dictionary<string, object> data, out Table table)
        {
            Account account = PlayerOf(connection, data);
            table = FindTable(Args.Str(data, "roomId"));
            return table != null && account != null ? table.SeatOf(account.Id) : null;
        }

        #endregion

        #region Account

        private void Register(Dictionary<string, object> data, Action<object[]> ack)
        {
            string username = Args.Str(data, "username").Trim();
            string email = Args.Str(data, "email").Trim();
            string password = Args.Str(data, "password");

            if (username.Length == 0 || email.Length == 0 || password.Length == 0)
            {
                Reply(ack, Fail("Username, email and password are required."));
            }
            else if (accounts.FindByUsername(username) != null)
            {
                Reply(ack, Fail("Username already exists."));
            }
            else if (accounts.FindByEmail(email) != null)
            {
                Reply(ack, Fail("Email already exists."));
            }
            else
            {
                accounts.Add(new Account
                {
                    Username = username, Password = password, Email = email, Firstname = Args.Str(data, "firstname"),
                    Lastname = Args.Str(data, "lastname"), Mobile = Args.Str(data, "mobile"), Gender = Args.Str(data, "gender"),
                    Chips = AccountStore.NewAccountChips
                });
                Reply(ack, Ok("Registration successful. You can login now."));
            }
        }

        private void Login(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = accounts.FindByUsername(Args.Str(data, "username"));
            if (account == null || account.Password != Args.Str(data, "password"))
            {
                Reply(ack, Fail("Invalid username or password."));
                return;
            }

            ((ConnectionState)connection.Tag).Account = account;
            account.Token = Guid.NewGuid().ToString("N");
            lastPlayer = connection;
            Reply(ack, Ok("Login successful.", account.ToPlayer()));
        }

        private void GetProfile(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = accounts.FindById(Args.Str(data, "playerId")) ?? AccountOf(connection);
            Reply(ack, account == null ? Fail("Player not found.") : Ok("Profile.", account.ToPlayer()));
        }

        private void ForgotPassword(Dictionary<string, object> data, Action<object[]> ack)
        {
            Reply(ack, accounts.FindByEmail(Args.Str(data, "email")) == null
                ? Fail("No account found with this email.")
                : Ok("Password reset instructions have been sent to your email."));
        }

        private void ChangePassword(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = AccountOf(connection);
            string newPassword = Args.Str(data, "newpassword");

            if (account == null)
            {
                Reply(ack, Fail("Please login first."));
            }
            else if (account.Password != Args.Str(data, "oldpassword"))
            {
                Reply(ack, Fail("Old password is wrong."));
            }
            else if (newPassword.Length == 0)
            {
                Reply(ack, Fail("New password is required."));
            }
            else
            {
                account.Password = newPassword;
                Reply(ack, Ok("Password changed successfully."));
            }
        }

        private void UpdateProfile(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = PlayerOf(connection, data);
            if (account == null)
            {
                Reply(ack, Fail("Please login first."));
                return;
            }

            byte[] picture = null;
            string base64 = Args.Str(data, "profilePic");
            if (base64.Length > 0)
            {
                try
                {
                    picture = Convert.FromBase64String(base64);
                }
                catch (FormatException)
                {
                    Reply(ack, Fail("The picture could not be read."));
                    return;
                }
            }

            Reply(ack, ApplyProfile(account, key => data.ContainsKey(key) ? Args.Str(data, key) : null, picture));
        }

        /// <summary>Updates the fields given (null: not given) and the picture; the response object.</summary>
        private Dictionary<string, object> ApplyProfile(Account account, Func<string, string> field, byte[] picture)
        {
            string username = field("username");
            string email = field("email");
            Account other = string.IsNullOrEmpty(username) ? null : accounts.FindByUsername(username);
            if (other != null && other != account)
            {
                return Fail("Username already exists.");
            }

            other = string.IsNullOrEmpty(email) ? null : accounts.FindByEmail(email);
            if (other != null && other != account)
            {
                return Fail("Email already exists.");
            }

            if (!string.IsNullOrEmpty(username))
            {
                account.Username = username.Trim();
            }

            if (!string.IsNullOrEmpty(email))
            {
                account.Email = email.Trim();
            }

            account.Firstname = field("firstname") ?? account.Firstname;
            account.Lastname = field("lastname") ?? account.Lastname;
            account.Mobile = field("mobile") ?? account.Mobile;
            account.Gender = field("gender") ?? account.Gender;

            if (picture != null && picture.Length > 0)
            {
                account.ProfilePic = accounts.SavePicture(account, picture);
            }

            return Ok("Profile updated successfully.", account.ToPlayer());
        }

        private void Logout(ServerConnection connection, Action<object[]> ack)
        {
            ((ConnectionState)connection.Tag).Account = null;
            Reply(ack, Ok("Logged out successfully."));
        }

        /// <summary>Granted at once; then UpdatePlayerChips.</summary>
        private void RequestChips(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = AccountOf(connection);
            long chips = Args.Long(data, "chips");

            if (account == null)
            {
                Reply(ack, Fail("Please login first."));
            }
            else if (chips <= 0)
            {
                Reply(ack, Fail("Please ask for a number of chips above 0."));
            }
            else
            {
                account.Chips += chips;
                Reply(ack, Ok(chips.ToString("N0", CultureInfo.InvariantCulture) + " chips have been added to your account."));
                NotifyChips(account);
            }
        }

        #endregion

        #region Lobby

        private void GetStakes(Action<object[]> ack)
        {
            List<object> list = stakes
                .Select(s => (object)new Dictionary<string, object> { { "minStack", s[0] }, { "maxStack", s[1] } })
                .ToList();
            Reply(ack, Ok("Stakes.", new Dictionary<string, object> { { "statcks", list } }));
        }

        private void ListRooms(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            string speed = Args.Str(data, "type");
            string name = Args.Str(data, "name");
            string gameType = Args.Str(data, "gametype").ToLowerInvariant();
            bool isLimit = Args.Bool(data, "isLimitGame");

            if (gameType.Length > 0)
            {
                ((ConnectionState)connection.Tag).ListedGameType = gameType;
            }

            List<object> rooms = tables
                .Where(t => !t.IsSng)
                .Where(t => speed.Length == 0 || string.Equals(t.Speed, speed, StringComparison.OrdinalIgnoreCase))
                .Where(t => gameType.Length == 0 || t.GameType == gameType)
                .Where(t => t.IsLimit == isLimit)
                .Where(t => name.Length == 0 || t.Name.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(t => (object)new Dictionary<string, object>
                {
                    { "roomId", t.Id },
                    { "roomName", t.Name },
                    { "tableNumber", t.TableNumber }
                })
                .ToList();

            Reply(ack, Ok("Rooms.", rooms));
        }

        private void RoomInfo(Dictionary<string, object> data, Action<object[]> ack)
        {
            Table table = FindTable(Args.Str(data, "roomId"));
            Reply(ack, table == null ? Fail("Room not found.") : Ok("Room.", table.ToJson()));
        }

        /// <summary>The request carries no game type: the room gets that of the room list last asked for.</summary>
        private void CreateRoom(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            string name = Args.Str(data, "name").Trim();
            long smallBlind = Args.Long(data, "smallBlind");
            if (name.Length == 0)
            {
                Reply(ack, Fail("Table name is required."));
                return;
            }

            if (smallBlind <= 0)
            {
                Reply(ack, Fail("Blinds must be above 0."));
                return;
            }

            int maxPlayers = (int)Args.Long(data, "maxPlayers");
            AddTable(new Table(this, random, maxPlayers > 0 ? maxPlayers : 9)
            {
                Name = name,
                GameType = ((ConnectionState)connection.Tag).ListedGameType,
                Speed = string.Equals(Args.Str(data, "type"), "Fast", StringComparison.OrdinalIgnoreCase) ? "Fast" : "Regular",
                IsLimit = Args.Bool(data, "isLimitGame"),
                SmallBlind = smallBlind,
                BigBlind = Math.Max(Args.Long(data, "bigBlind"), smallBlind),
                MinBuyIn = Args.Long(data, "minBuyIn"),
                MaxBuyIn = Args.Long(data, "maxBuyIn"),
                MinPlayers = Math.Max(2, (int)Args.Long(data, "minPlayers"))
            });
            Reply(ack, Ok("Table created successfully."));
        }

        #endregion

        #region Tables

        /// <summary>
        /// By roomId, or (the lobby's way) by game type, blinds, limit and seats, making the room when
        /// there is none with a free seat. Chips above 0 seat the player; 0 only watches.
        /// </summary>
        private void SubscribeRoom(ServerConnection connection, string nsp, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = PlayerOf(connection, data);
            if (account == null)
            {
                Reply(ack, Fail("Please login first."));
                return;
            }

            long chips = Args.Long(data, "chips");
            string roomId = Args.Str(data, "roomId");
            Table table;

            if (roomId.Length > 0)
            {
                table = FindTable(roomId);
                if (table == null)
                {
                    Reply(ack, Fail("Room not found."));
                    return;
                }
            }
            else
            {
                string gameType = Args.Str(data, "gameType").ToLowerInvariant() == "omaha" ? "omaha" : "texas";
                long smallBlind = Args.Long(data, "smallblind");
                long bigBlind = Args.Long(data, "bigblind");
                bool isLimit = Args.Bool(data, "limitType");
                int seats = (int)Args.Long(data, "numberofset");
                seats = seats > 0 ? seats : 9;

                table = tables.FirstOrDefault(t => !t.IsSng && t.GameType == gameType && t.SmallBlind == smallBlind &&
                                                   t.BigBlind == bigBlind && t.IsLimit == isLimit && t.MaxPlayers == seats &&
                                                   (t.SeatOf(account.Id) != null || t.FreeSeat() >= 0));
                if (table == null)
                {
                    string title = (gameType == "omaha" ? "Omaha " : "Texas ") + smallBlind.ToString(CultureInfo.InvariantCulture) +
                                   "/" + bigBlind.ToString(CultureInfo.InvariantCulture);
                    table = AddTable(new Table(this, random, seats)
                    {
                        Name = title, GameType = gameType, IsLimit = isLimit, SmallBlind = smallBlind, BigBlind = bigBlind,
                        MinBuyIn = Args.Long(data, "byInAmountMin"), MaxBuyIn = Args.Long(data, "byInAmountMax")
                    });
                }
            }

            Seat seat = null;
            if (chips > 0 && table.SeatOf(account.Id) == null)
            {
                int index = table.FreeSeat();
                if (chips > account.Chips)
                {
                    Reply(ack, Fail("You do not have enough chips."));
                    return;
                }

                if (index < 0)
                {
                    Reply(ack, Fail("The table is full."));
                    return;
                }

                account.Chips -= chips;
                seat = table.Sit(index, account.Id, account.Username, account, chips, Args.Long(data, "autoBuyin"));
            }

            Watch(table, connection, nsp, account, seat, false);
            Reply(ack, Ok("Subscribed to the room.", table.HistoryResult()));
        }

        /// <summary>Makes the connection a watcher of this table (and of no other), sends it every seat, and tells the others of a new seat.</summary>
        private void Watch(Table table, ServerConnection connection, string nsp, Account account, Seat newSeat, bool moveNamespace)
        {
            foreach (Table other in tables.ToArray())
            {
                if (other != table && other.SubscriberOf(connection) != null)
                {
                    other.Unsubscribe(connection);
                }
            }

            Subscriber subscriber = table.Subscribe(connection, nsp, account, moveNamespace);
            lastPlayer = connection;
            table.SendSeatsTo(subscriber);
            if (newSeat != null)
            {
                table.BroadcastPlayerInfo(newSeat, connection);
            }
        }

        private void JoinRoom(ServerConnection connection, string nsp, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = PlayerOf(connection, data);
            Table table = FindTable(Args.Str(data, "roomId"));
            long chips = Args.Long(data, "chips");
            int index = (int)Args.Long(data, "seatIndex");

            if (account == null)
            {
                Reply(ack, Fail("Please login first."));
            }
            else if (table == null)
            {
                Reply(ack, Fail("Room not found."));
            }
            else if (table.SeatOf(account.Id) != null)
            {
                Reply(ack, Fail("You are already seated at this table."));
            }
            else if (index < 0 || index >= table.Seats.Length || table.Seats[index] != null)
            {
                Reply(ack, Fail("This seat is not available."));
            }
            else if (chips <= 0 || chips > account.Chips)
            {
                Reply(ack, Fail("You do not have enough chips."));
            }
            else
            {
                account.Chips -= chips;
                Seat seat = table.Sit(index, account.Id, account.Username, account, chips, Args.Long(data, "autoBuyin"));
                table.Subscribe(connection, nsp, account, true);
                lastPlayer = connection;
                Reply(ack, Ok("You have joined the room."));
                table.BroadcastPlayerInfo(seat);
            }
        }

        /// <summary>
        /// A player seated there leaves: the ack goes first, PlayerLeft to the others only (the ack closes the
        /// leaver's table). UnSubscribeRoom also stops watching.
        /// </summary>
        private void LeaveRoom(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack, bool unsubscribe)
        {
            Table table;
            Seat seat = SeatAt(connection, data, out table);

            Reply(ack, Ok(unsubscribe ? "You have unsubscribed from the room." : "You have left the room."));
            if (seat != null)
            {
                table.Leave(seat, connection);
            }

            if (unsubscribe && table != null)
            {
                table.Unsubscribe(connection);
            }
        }

        private void PlayerAction(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            Table table;
            Seat seat = SeatAt(connection, data, out table);
            if (seat == null)
            {
                Reply(ack, Fail("You are not seated at this table."));
                return;
            }

            string error = table.Act(seat, (int)Args.Long(data, "action"), Args.Long(data, "betAmount"));
            Reply(ack, error == null ? Ok(string.Empty) : Fail(error));
        }

        /// <summary>Relayed as it came (one argument) to everyone at the table.</summary>
        private void Chat(Dictionary<string, object> data, Action<object[]> ack)
        {
            Table table = FindTable(Args.Str(data, "roomId"));
            if (table == null)
            {
                Reply(ack, Fail("Room not found."));
                return;
            }

            Reply(ack, Ok(string.Empty));
            table.Emit("Chat", new object[] { data });
        }

        /// <summary>Taken from the account's chips, only on the namespace the player watches the table through; echoed to the table.</summary>
        private void Tip(ServerConnection connection, string nsp, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = AccountOf(connection);
            Table table = FindTable(Args.Str(data, "roomId"));
            Subscriber subscriber = table != null ? table.SubscriberOf(connection) : null;
            long chips = Args.Long(data, "chips");

            if (account == null)
            {
                Reply(ack, Fail("Please login first."));
            }
            else if (subscriber == null || subscriber.Nsp != nsp)
            {
                Reply(ack, Fail("You are not at this table."));
            }
            else if (chips <= 0)
            {
                Reply(ack, Fail("Tip must be above 0."));
            }
            else if (account.Chips < chips)
            {
                Reply(ack, Fail("You do not have enough chips."));
            }
            else
            {
                account.Chips -= chips;
                Reply(ack, Ok("Thank you for the tip."));
                table.Broadcast("Tip", new Dictionary<string, object> { { "playerId", account.Id }, { "chips", chips } });
            }
        }

        private void UpdateAutoBuyin(ServerConnection connection, Dictionary<string, object> data, Action<object[]> ack)
        {
            Table table;
            Seat seat = SeatAt(connection, data, out table);
            if (seat == null)
            {
                Reply(ack, Fail("You are not seated at this table."));
                return;
            }

            seat.AutoBuyin = Math.Max(0, Args.Long(data, "autoBuyin"));
            Reply(ack, Ok("Auto buy-in updated."));
        }

        #endregion

        #region Sit-and-go

        private void TournamentLobby(Action<object[]> ack)
        {
            List<object> list = sngStakes.Select(s => (object)new Dictionary<string, object>
            {
                { "buyin", s.Buyin },
                { "firstPayOut", s.FirstPayOut },
                { "secondPayOut", s.SecondPayOut },
                { "thirdPayOut", s.ThirdPayOut },
                { "smallBlind", s.SmallBlind },
                { "bigBlind", s.BigBlind }
            }).ToList();
            Reply(ack, Ok("Tournament lobby.", new Dictionary<string, object> { { "stacks", list } }));
        }

        /// <summary>Takes the buy-in and seats the player at a sit-and-go of that stake that has not started.</summary>
        private void JoinTournament(ServerConnection connection, string nsp, Dictionary<string, object> data, Action<object[]> ack)
        {
            Account account = PlayerOf(connection, data);
            long buyin = Args.Long(data, "buyin");
            SngStake stake = sngStakes.FirstOrDefault(s => s.Buyin == buyin);

            if (account == null)
            {
                Reply(ack, Fail("Please login first."));
                return;
            }

            if (stake == null)
            {
                Reply(ack, Fail("No tournament with this buy-in."));
                return;
            }

            if (account.Chips < stake.Buyin)
            {
                Reply(ack, Fail("You do not have enough chips."));
                return;
            }

            Table table = tables.FirstOrDefault(t => t.Stake == stake && !t.Started && !t.Finished &&
                                                     t.SeatOf(account.Id) == null && t.FreeSeat() >= 0);
            if (table == null)
            {
                table = AddTable(new Table(this, random, 6)
                {
                    Name = "Sit & Go " + stake.Buyin.ToString(CultureInfo.InvariantCulture), SmallBlind = stake.SmallBlind,
                    BigBlind = stake.BigBlind, MinBuyIn = stake.Buyin, MaxBuyIn = stake.Buyin, Stake = stake
                });
            }

            account.Chips -= stake.Buyin;
            Seat seat = table.Sit(table.FreeSeat(), account.Id, account.Username, account, Table.SngStartingChips, 0);
            Watch(table, connection, nsp, account, seat, true);
            Reply(ack, Ok("You have joined the tournament.", table.HistoryResult()));
            NotifyChips(account);
        }

        #endregion
    }
}
