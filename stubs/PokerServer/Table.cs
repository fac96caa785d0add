// Stands in for the game's server: one table, its seats and watchers, and the hands it deals
// (blinds, turns, betting rounds, board cards, showdown by hand category, the main pot only).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BestHTTP.SocketIO;

namespace PokerServer
{
    /// <summary>A seated player: a human's account, or a stand-in opponent (no account).</summary>
    internal class Seat
    {
        public int Index;
        public string PlayerId;
        public string Name;
        public Account Account;
        public long Stack;
        public long AutoBuyin;
        public List<string> Cards = new List<string>();
        public bool InHand;
        public bool Folded;
        public bool AllIn;
        public bool Acted;
        public long BetThisRound;

        public bool IsOpponent
        {
            get { return Account == null; }
        }

        public bool IsLive
        {
            get { return InHand && !Folded; }
        }

        public bool CanAct
        {
            get { return InHand && !Folded && !AllIn; }
        }
    }

    /// <summary>A connection that receives a table's events, on the namespace it came through.</summary>
    internal class Subscriber
    {
        public ServerConnection Connection;
        public string Nsp;
        public Account Account;
    }

    /// <summary>A sit-and-go stake of the tournament lobby.</summary>
    internal class SngStake
    {
        public long Buyin;
        public long FirstPayOut;
        public long SecondPayOut;
        public long ThirdPayOut;
        public long SmallBlind;
        public long BigBlind;
    }

    /// <summary>A poker table.</summary>
    internal class Table
    {
        #region Constants

        /// <summary>Seconds a stand-in opponent waits before it moves.</summary>
        public const float OpponentDelay = 1f;
        /// <summary>Seconds between GameFinished and the next hand (ResetGame).</summary>
        public const float HandPause = 3f;
        /// <summary>Seconds from two players with chips being seated to the first hand.</summary>
        public const float StartDelay = 1f;
        /// <summary>Seconds between board deals when nobody can bet any more (all-in).</summary>
        public const float RunOutDelay = 1f;
        /// <summary>Sit-and-go blinds double every this many hands.</summary>
        public const int SngHandsPerLevel = 3;
        /// <summary>Sit-and-go chips each player starts with.</summary>
        public const long SngStartingChips = 1500;

        private const int Fold = 0;
        private const int Check = 1;
        private const int Call = 2;
        private const int Bet = 3;
        private const int Allin = 4;
        private const int SmallBlindAction = 5;
        private const int BigBlindAction = 6;

        private static readonly string[] RoundNames = { "Preflop", "Flop", "Turn", "River" };

        private enum Phase
        {
            Idle,
            Betting,
            RunOut,
            Pause,
            Over
        }

        #endregion

        #region Fields

        public string Id;
        public string TableNumber;
        public string Name;
        /// <summary>"texas" or "omaha".</summary>
        public string GameType = "texas";
        /// <summary>"Regular" or "Fast".</summary>
        public string Speed = "Regular";
        public bool IsLimit;
        public long SmallBlind;
        public long BigBlind;
        public long MinBuyIn;
        public long MaxBuyIn;
        public int MinPlayers = 2;
        public int MaxPlayers;
        /// <summary>The sit-and-go stake, or null at a cash table.</summary>
        public SngStake Stake;
        public bool Started;
        public bool Finished;
        public Seat[] Seats;
        private readonly List<Subscriber> subscribers = new List<Subscriber>();

        private readonly GameServer server;
        private readonly Random random;
        private Phase phase = Phase.Idle;
        private float timer;
        private int dealer = -1;
        private int turn = -1;
        private int round;
        private int gameNumber;
        private int handsPlayed;
        private long pot;
        private long roundStartPot;
        private long highestBet;
        private readonly List<string> board = new List<string>();
        private readonly List<string> deck = new List<string>();
        private readonly Dictionary<string, long> contributions = new Dictionary<string, long>();
        private readonly List<object> history = new List<object>();
        /// <summary>Sit-and-go players out, in the order they went out.</summary>
        private readonly List<Seat> busted = new List<Seat>();

        #endregion

        public Table(GameServer server, Random random, int maxPlayers)
        {
            this.server = server;
            this.random = random;
            MaxPlayers = Math.Max(2, Math.Min(9, maxPlayers));
            Seats = new Seat[MaxPlayers];
        }

        #region Properties

        public bool IsSng
        {
            get { return Stake != null; }
        }

        public bool IsOmaha
        {
            get { return GameType == "omaha"; }
        }

        public int TurnTime
        {
            get { return Speed == "Fast" ? 15 : 30; }
        }

        private bool HandRunning
        {
            get { return phase == Phase.Betting || phase == Phase.RunOut; }
        }

        #endregion

        #region Seats and watchers

        public Seat SeatOf(string playerId)
        {
            return Seats.FirstOrDefault(s => s != null && s.PlayerId == playerId);
        }

        public int FreeSeat()
        {
            return Array.FindIndex(Seats, s => s == null);
        }

        public bool HasHuman
        {
            get { return Seats.Any(s => s != null && !s.IsOpponent); }
        }

        /// <summary>Seats a player; the caller sends the PlayerInfo.</summary>
        public Seat Sit(int index, string playerId, string name, Account account, long chips, long autoBuyin)
        {
            Seat seat = new Seat
            {
                Index = index,
                PlayerId = playerId,
                Name = name,
                Account = account,
                Stack = chips,
                AutoBuyin = autoBuyin
            };
            Seats[index] = seat;
            return seat;
        }

        public Subscriber SubscriberOf(ServerConnection connection)
        {
            return subscribers.Find(s => s.Connection == connection);
        }

        /// <summary>
        /// Adds a watcher on the namespace given; a watcher already there keeps its namespace unless
        /// moveNamespace (a join: the table screen listens where it joins).
        /// </summary>
        public Subscriber Subscribe(ServerConnection connection, string nsp, Account account, bool moveNamespace)
        {
            Subscriber subscriber = SubscriberOf(connection);
            if (subscriber == null)
            {
                subscriber = new Subscriber { Connection = connection, Nsp = nsp };
                subscribers.Add(subscriber);
            }
            else if (moveNamespace)
            {
                subscriber.Nsp = nsp;
            }

            subscriber.Account = account;
            return subscriber;
        }

        public void Unsubscribe(ServerConnection connection)
        {
            subscribers.RemoveAll(s => s.Connection == connection);
            CheckAbandoned();
        }

        /// <summary>
        /// A player leaves: a cash table gives the stack back to the account; a sit-and-go not yet
        /// started gives the buy-in back, a running one counts the player out.
        /// </summary>
        public void Leave(Seat seat, ServerConnection except)
        {
            if (seat.Account != null)
            {
                if (!IsSng)
                {
                    seat.Account.Chips += seat.Stack;
                }
                else if (!Started)
                {
                    seat.Account.Chips += Stake.Buyin;
                    server.NotifyChips(seat.Account);
                }
                else if (!Finished && seat.Stack > 0)
                {
                    busted.Add(seat);
                }
            }

            RemoveSeat(seat, except);
        }

        private void RemoveSeat(Seat seat, ServerConnection except)
        {
            Seats[seat.Index] = null;
            bool running = HandRunning;
            if (running && seat.IsLive)
            {
                // What it put in stays in the pot.
                seat.Folded = true;
            }

            Broadcast("PlayerLeft", new Dictionary<string, object> { { "playerId", seat.PlayerId } }, except);

            if (running)
            {
                if (LiveSeats().Count <= 1)
                {
                    FinishByFold();
                }
                else if (phase == Phase.Betting && turn == seat.Index)
                {
                    ContinueBetting();
                }
            }

            CheckAbandoned();
        }

        /// <summary>A sit-and-go with no human seated and nobody watching is closed.</summary>
        private void CheckAbandoned()
        {
            if (IsSng && !HasHuman && subscribers.Count == 0)
            {
                Finished = true;
                phase = Phase.Over;
                server.DropTable(this);
            }
        }

        #endregion

        #region Messages

        /// <summary>Sends an event (room id, payload) to every watcher on its namespace.</summary>
        public void Broadcast(string eventName, object payload, ServerConnection except = null)
        {
            foreach (Subscriber subscriber in subscribers.ToArray())
            {
                if (subscriber.Connection != except)
                {
                    subscriber.Connection.Send(subscriber.Nsp, eventName, Id, payload);
                }
            }
        }

        /// <summary>Sends an event with the arguments given to every watcher.</summary>
        public void Emit(string eventName, object[] args)
        {
            foreach (Subscriber subscriber in subscribers.ToArray())
            {
                subscriber.Connection.Send(subscriber.Nsp, eventName, args);
            }
        }

        public void BroadcastPlayerInfo(Seat seat, ServerConnection except = null)
        {
            Broadcast("PlayerInfo", PlayerInfo(seat), except);
        }

        /// <summary>PlayerInfo of every seated player, to one watcher.</summary>
        public void SendSeatsTo(Subscriber subscriber)
        {
            foreach (Seat seat in Seats.Where(s => s != null))
            {
                subscriber.Connection.Send(subscriber.Nsp, "PlayerInfo", Id, PlayerInfo(seat));
            }
        }

        private Dictionary<string, object> PlayerInfo(Seat seat)
        {
            bool running = HandRunning && seat.InHand;
            string status = !running ? "None" : seat.Folded ? "Fold" : seat.AllIn ? "Allin" : "Playing";
            Account account = seat.Account ?? new Account
            {
                Id = seat.PlayerId, Firstname = seat.Name, Lastname = string.Empty, Username = seat.Name, Email = string.Empty,
                Mobile = string.Empty, Gender = string.Empty
            };

            return new Dictionary<string, object>
            {
                { "id", seat.PlayerId },
                { "playerName", seat.Name },
                // The client takes this round's bets off again when it replays the history.
                { "chips", seat.Stack + (running ? seat.BetThisRound : 0) },
                { "folded", running && seat.Folded },
                { "allIn", running && seat.AllIn },
                { "talked", running && seat.Acted },
                { "seatIndex", seat.Index },
                { "cards", Cards(running ? seat.Cards : new List<string>()) },
                { "status", status },
                { "profilePic", account.ProfilePic },
                { "player", account.ToProfile() }
            };
        }

        /// <summary>The table as RoomInfo gives it.</summary>
        public Dictionary<string, object> ToJson()
        {
            return new Dictionary<string, object>
            {
                { "id", Id },
                { "tableNumber", TableNumber },
                { "smallBlind", SmallBlind },
                { "bigBlind", BigBlind },
                { "minPlayers", MinPlayers },
                { "maxPlayers", MaxPlayers },
                { "minBuyIn", MinBuyIn },
                { "maxBuyIn", MaxBuyIn },
                { "name", Name },
                { "isLimitGame", IsLimit },
                { "type", Speed },
                { "gameType", GameType },
                { "joinedPlayer", Seats.Where(s => s != null).Select(s => (object)s.PlayerId).ToList() }
            };
        }

        /// <summary>The history result of SubscribeRoom and JoinTournament: the hand so far.</summary>
        public Dictionary<string, object> HistoryResult()
        {
            bool running = HandRunning;
            Dictionary<string, object> gameHistory = new Dictionary<string, object>
            {
                { "history", running ? new List<object>(history) : new List<object>() },
                { "currentRound", running ? RoundNames[round] : string.Empty },
                { "cards", Cards(running ? board : new List<string>()) },
                { "potAmount", running ? roundStartPot : 0 }
            };

            string next = phase == Phase.Betting && turn >= 0 && Seats[turn] != null ? Seats[turn].PlayerId : string.Empty;

            return new Dictionary<string, object>
            {
                { "gameHistory", gameHistory },
                { "turnTime", TurnTime },
                { "roomId", Id },
                { "tableNumber", TableNumber },
                { "nextTurnPlayerId", next }
            };
        }

        private static List<object> Cards(IEnumerable<string> cards)
        {
            return cards.Select(c => (object)c).ToList();
        }

        #endregion

        #region Time

        /// <summary>Time passes: the first hand's wait, an opponent's move, the run-out, the pause between hands.</summary>
        public void Tick(float deltaSeconds)
        {
            switch (phase)
            {
                case Phase.Idle:
                    if (CanStart())
                    {
                        timer += deltaSeconds;
                        if (timer >= StartDelay)
                        {
                            StartHand();
                        }
                    }
                    else
                    {
                        timer = 0;
                    }

                    break;

                case Phase.Betting:
                    Seat seat = turn >= 0 ? Seats[turn] : null;
                    if (seat != null && seat.IsOpponent)
                    {
                        timer += deltaSeconds;
                        if (timer >= OpponentDelay)
                        {
                            // It checks when nothing is owed, and calls otherwise.
                            long owed = highestBet - seat.BetThisRound;
                            Act(seat, owed > 0 ? Call : Check, owed);
                        }
                    }

                    break;

                case Phase.RunOut:
                    timer += deltaSeconds;
                    if (timer >= RunOutDelay)
                    {
                        timer = 0;
                        EndRound();
                    }

                    break;

                case Phase.Pause:
                    timer += deltaSeconds;
                    if (timer >= HandPause)
                    {
                        EndPause();
                    }

                    break;
            }
        }

        private bool CanStart()
        {
            if (Finished)
            {
                return false;
            }

            // Stand-in opponents play only while a human sits or watches.
            bool someoneThere = HasHuman || subscribers.Count > 0;
            return someoneThere && Seats.Count(s => s != null && s.Stack > 0) >= 2;
        }

        #endregion

        #region Hand

        private void StartHand()
        {
            if (IsSng && handsPlayed > 0 && handsPlayed % SngHandsPerLevel == 0)
            {
                SmallBlind *= 2;
                BigBlind *= 2;
                Broadcast("BlindLevelUpdated", "Blinds are now " + SmallBlind.ToString(CultureInfo.InvariantCulture) + "/" +
                                               BigBlind.ToString(CultureInfo.InvariantCulture) + ".");
            }

            Started = true;
            handsPlayed++;
            phase = Phase.Betting;
            timer = 0;

            foreach (Seat seat in Seats.Where(s => s != null))
            {
                seat.Cards.Clear();
                seat.InHand = seat.Stack > 0;
                seat.Folded = false;
                seat.AllIn = false;
                seat.Acted = false;
                seat.BetThisRound = 0;
            }

            dealer = NextSeat(dealer, s => s.InHand);
            int smallBlindSeat = NextSeat(dealer, s => s.InHand);
            int bigBlindSeat = NextSeat(smallBlindSeat, s => s.InHand);

            gameNumber++;
            Broadcast("GameStarted", new Dictionary<string, object>
            {
                { "gameId", Id + "-" + gameNumber.ToString(CultureInfo.InvariantCulture) },
                { "gameNumber", gameNumber.ToString(CultureInfo.InvariantCulture) }
            });

            round = 0;
            board.Clear();
            pot = 0;
            roundStartPot = 0;
            highestBet = 0;
            contributions.Clear();
            history.Clear();
            Shuffle();

            int cardsEach = IsOmaha ? 4 : 2;
            for (int i = 0; i < cardsEach; i++)
            {
                for (int k = 1; k <= Seats.Length; k++)
                {
                    Seat seat = Seats[(dealer + k) % Seats.Length];
                    if (seat != null && seat.InHand)
                    {
                        seat.Cards.Add(Draw());
                    }
                }
            }

            long smallBlindChips = Post(Seats[smallBlindSeat], SmallBlind, SmallBlindAction);
            long bigBlindChips = Post(Seats[bigBlindSeat], BigBlind, BigBlindAction);

            List<object> players = Seats.Where(s => s != null && s.InHand)
                .Select(s => (object)new Dictionary<string, object> { { "playerId", s.PlayerId }, { "cards", Cards(s.Cards) } })
                .ToList();

            Broadcast("PlayerCards", new Dictionary<string, object>
            {
                { "players", players },
                { "smallBlindPlayerId", Seats[smallBlindSeat].PlayerId },
                { "bigBlindPlayerId", Seats[bigBlindSeat].PlayerId },
                { "dealerPlayerId", Seats[dealer].PlayerId },
                { "smallBlindChips", smallBlindChips },
                { "bigBlindChips", bigBlindChips }
            });

            SendHandInfo();

            turn = bigBlindSeat;
            ContinueBetting();
        }

        /// <summary>Puts a blind in; a stack smaller than the blind goes all in.</summary>
        private long Post(Seat seat, long blind, int action)
        {
            long put = Math.Min(blind, seat.Stack);
            Put(seat, put);
            highestBet = Math.Max(highestBet, seat.BetThisRound);
            history.Add(HistoryEntry(seat, put, action, false));
            return put;
        }

        private void Put(Seat seat, long chips)
        {
            seat.Stack -= chips;
            seat.BetThisRound += chips;
            pot += chips;
            long before;
            contributions.TryGetValue(seat.PlayerId, out before);
            contributions[seat.PlayerId] = before + chips;
            if (seat.Stack == 0)
            {
                seat.AllIn = true;
            }
        }

        private Dictionary<string, object> HistoryEntry(Seat seat, long betAmount, int action, bool hasRaised)
        {
            return new Dictionary<string, object>
            {
                { "roomId", Id },
                { "playerId", seat.PlayerId },
                { "betAmount", betAmount },
                { "buyIn", seat.Stack },
                { "action", action },
                { "hasRaised", hasRaised },
                { "gameRound", RoundNames[round] }
            };
        }

        /// <summary>
        /// A player's move (PokerPlayerAction numbers); a check may come as a Call of 0, a raise as a
        /// Bet of the chips added now. Gives the reason when it is refused.
        /// </summary>
        public string Act(Seat seat, int action, long amount)
        {
            if (phase != Phase.Betting || turn < 0 || Seats[turn] != seat)
            {
                return "It is not your turn.";
            }

            long owed = Math.Max(0, highestBet - seat.BetThisRound);
            long put = 0;
            int echo = action;
            bool raised = false;

            if (action == Fold)
            {
                seat.Folded = true;
            }
            else
            {
                if (action == Allin)
                {
                    put = seat.Stack;
                }
                else if (action == Bet)
                {
                    put = Math.Max(amount, owed);
                }
                else
                {
                    put = owed;
                }

                put = Math.Min(Math.Max(put, 0), seat.Stack);
                Put(seat, put);

                if (seat.BetThisRound > highestBet)
                {
                    raised = true;
                    highestBet = seat.BetThisRound;
                    foreach (Seat other in Seats.Where(s => s != null && s != seat))
                    {
                        other.Acted = false;
                    }
                }

                if (put > 0 && seat.Stack == 0)
                {
                    echo = Allin;
                }
                else if (put == 0)
                {
                    echo = action == Check ? Check : Call;
                }
                else
                {
                    echo = raised ? Bet : Call;
                }
            }

            seat.Acted = true;
            Dictionary<string, object> entry = HistoryEntry(seat, put, echo, raised);
            history.Add(entry);

            Broadcast("PlayerAction", new Dictionary<string, object>
            {
                { "action", entry },
                { "playerBuyIn", seat.Stack }
            });

            ContinueBetting();
            return null;
        }

        private List<Seat> LiveSeats()
        {
            return Seats.Where(s => s != null && s.IsLive).ToList();
        }

        /// <summary>Gives the turn to the next player who owes a move, or ends the round.</summary>
        private void ContinueBetting()
        {
            if (LiveSeats().Count <= 1)
            {
                FinishByFold();
                return;
            }

            int next = NextActor(turn);
            if (next >= 0)
            {
                turn = next;
                timer = 0;
                Broadcast("NextTurnPlayer", new Dictionary<string, object> { { "nextTurnPlayerId", Seats[next].PlayerId } });
            }
            else
            {
                EndRound();
            }
        }

        private int NextActor(int from)
        {
            List<Seat> canAct = Seats.Where(s => s != null && s.CanAct).ToList();
            if (canAct.Count == 0 || (canAct.Count == 1 && canAct[0].BetThisRound >= highestBet))
            {
                return -1;
            }

            return NextSeat(from, s => s.CanAct && (!s.Acted || s.BetThisRound < highestBet));
        }

        /// <summary>The next seat after "from" (going round) that matches, or -1.</summary>
        private int NextSeat(int from, Func<Seat, bool> match)
        {
            for (int k = 1; k <= Seats.Length; k++)
            {
                int index = ((from + k) % Seats.Length + Seats.Length) % Seats.Length;
                if (Seats[index] != null && match(Seats[index]))
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>Deals the next street (or goes to showdown after the river).</summary>
        private void EndRound()
        {
            if (round >= 3)
            {
                Showdown();
                return;
            }

            round++;
            int count = round == 1 ? 3 : 1;
            for (int i = 0; i < count; i++)
            {
                board.Add(Draw());
            }

            foreach (Seat seat in Seats.Where(s => s != null))
            {
                seat.BetThisRound = 0;
                seat.Acted = false;
            }

            highestBet = 0;
            roundStartPot = pot;

            Broadcast("RoundComplete", new Dictionary<string, object>
            {
                { "roundStarted", RoundNames[round] },
                { "cards", Cards(board) },
                { "potAmount", pot },
                { "mainPot", pot },
                { "sidePot", new List<object>() }
            });

            SendHandInfo();

            if (Seats.Count(s => s != null && s.CanAct) >= 2)
            {
                phase = Phase.Betting;
                turn = dealer;
                ContinueBetting();
            }
            else
            {
                phase = Phase.RunOut;
                turn = -1;
                timer = 0;
            }
        }

        private void Showdown()
        {
            RefundUncalled();

            Seat winner = null;
            HandResult best = null;
            foreach (Seat seat in Seats.Where(s => s != null && s.IsLive))
            {
                HandResult hand = Evaluate(seat);
                // Categories only; the first seat keeps a tie.
                if (winner == null || hand.Category > best.Category)
                {
                    winner = seat;
                    best = hand;
                }
            }

            Award(winner, best);
        }

        /// <summary>Chips that nobody could match go back to the one who put them in.</summary>
        private void RefundUncalled()
        {
            List<KeyValuePair<string, long>> ordered = contributions.OrderByDescending(kv => kv.Value).ToList();
            long excess = ordered[0].Value - (ordered.Count > 1 ? ordered[1].Value : 0);
            Seat seat = SeatOf(ordered[0].Key);
            if (excess <= 0 || seat == null || !seat.IsLive)
            {
                return;
            }

            seat.Stack += excess;
            pot -= excess;
            contributions[seat.PlayerId] -= excess;

            Broadcast("RevertPoint", new Dictionary<string, object>
            {
                { "playerId", seat.PlayerId },
                { "playerName", seat.Name },
                { "amount", excess },
                { "winnerSeatIndex", seat.Index },
                { "sidePotPlayerIndex", -1 },
                { "rackAmount", 0 }
            });
        }

        private void FinishByFold()
        {
            Seat winner = LiveSeats()[0];
            Award(winner, Evaluate(winner));
        }

        private void Award(Seat winner, HandResult hand)
        {
            long amount = pot;
            winner.Stack += amount;
            pot = 0;

            Dictionary<string, object> winnerJson = new Dictionary<string, object>
            {
                { "playerId", winner.PlayerId },
                { "playerName", winner.Name },
                { "amount", amount },
                { "hand", HandJson(winner, hand) },
                { "winnerSeatIndex", winner.Index },
                { "sidePotPlayerIndex", -1 },
                { "rackAmount", 0 }
            };

            Broadcast("GameFinished", new Dictionary<string, object>
            {
                { "winners", new List<object> { winnerJson } }
            });

            phase = Phase.Pause;
            timer = 0;
            turn = -1;
        }

        private HandResult Evaluate(Seat seat)
        {
            return HandEvaluator.Evaluate(seat.Cards, board, IsOmaha);
        }

        private static Dictionary<string, object> HandJson(Seat seat, HandResult hand)
        {
            return new Dictionary<string, object>
            {
                { "cards", Cards(seat.Cards) },
                { "rank", hand.Category + 1 },
                { "message", hand.Name },
                { "bestCards", Cards(hand.BestCards) }
            };
        }

        /// <summary>PlayerHandInfo (one argument) to each human still in the hand.</summary>
        private void SendHandInfo()
        {
            foreach (Seat seat in Seats.Where(s => s != null && s.IsLive && !s.IsOpponent))
            {
                HandResult hand = Evaluate(seat);
                foreach (Subscriber subscriber in subscribers.Where(s => s.Account == seat.Account).ToArray())
                {
                    subscriber.Connection.Send(subscriber.Nsp, "PlayerHandInfo", HandJson(seat, hand));
                }
            }
        }

        /// <summary>After the pause: ResetGame, players out of chips handled, then the next hand or the tournament's end.</summary>
        private void EndPause()
        {
            Broadcast("ResetGame", new Dictionary<string, object> { { "roomId", Id } });

            phase = Phase.Idle;
            timer = 0;
            board.Clear();
            history.Clear();
            contributions.Clear();
            round = 0;

            foreach (Seat seat in Seats.Where(s => s != null).ToArray())
            {
                seat.InHand = false;
                seat.Folded = false;
                seat.AllIn = false;
                seat.Acted = false;
                seat.BetThisRound = 0;
                seat.Cards.Clear();

                if (seat.Stack > 0)
                {
                    continue;
                }

                if (IsSng)
                {
                    busted.Add(seat);
                    RemoveSeat(seat, null);
                }
                else if (seat.IsOpponent)
                {
                    RemoveSeat(seat, null);
                }
                else if (seat.AutoBuyin > 0 && seat.Account.Chips >= seat.AutoBuyin)
                {
                    seat.Account.Chips -= seat.AutoBuyin;
                    seat.Stack = seat.AutoBuyin;
                    server.NotifyChips(seat.Account);
                }
            }

            if (Finished)
            {
                return;
            }

            if (IsSng && Seats.Count(s => s != null && s.Stack > 0) == 1)
            {
                FinishTournament();
                return;
            }

            if (CanStart())
            {
                StartHand();
            }
        }

        /// <summary>One player holds every chip: the stake's three payouts go to the last three standing.</summary>
        private void FinishTournament()
        {
            Finished = true;
            phase = Phase.Over;

            List<Seat> ranking = new List<Seat> { Seats.First(s => s != null && s.Stack > 0) };
            for (int i = busted.Count - 1; i >= 0 && ranking.Count < 3; i--)
            {
                ranking.Add(busted[i]);
            }

            long[] payouts = { Stake.FirstPayOut, Stake.SecondPayOut, Stake.ThirdPayOut };
            long total = payouts.Sum();
            List<object> winners = new List<object>();

            for (int i = 0; i < ranking.Count; i++)
            {
                Seat seat = ranking[i];
                if (seat.Account != null)
                {
                    seat.Account.Chips += payouts[i];
                    server.NotifyChips(seat.Account);
                }

                winners.Add(new Dictionary<string, object>
                {
                    { "playerId", seat.PlayerId },
                    { "playerName", seat.Name },
                    { "playerProfile", seat.Account != null ? seat.Account.ProfilePic : string.Empty },
                    { "winningPer", total > 0 ? Math.Round(payouts[i] * 100.0 / total, 2) : 0.0 },
                    { "amount", payouts[i] }
                });
            }

            Broadcast("TournamentFinished", new Dictionary<string, object> { { "winner", winners } });
        }

        private void Shuffle()
        {
            deck.Clear();
            foreach (char suit in "SHDC")
            {
                foreach (char rank in "23456789TJQKA")
                {
                    deck.Add(rank.ToString() + suit);
                }
            }

            for (int i = deck.Count - 1; i > 0; i--)
            {
                int j = random.Next(i + 1);
                string card = deck[i];
                deck[i] = deck[j];
                deck[j] = card;
            }
        }

        private string Draw()
        {
            string card = deck[deck.Count - 1];
            deck.RemoveAt(deck.Count - 1);
            return card;
        }

        #endregion
    }
}
