using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using BestHTTP.SocketIO;
using Host;
using PokerServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// One run of the game for a test: "Main 1" built by the host's scene code, the server stand-in
    /// on a free port (or none), a fresh PlayerPrefs file, and fixed frame steps.
    /// </summary>
    public sealed class Game : IDisposable
    {
        public const float Step = 0.05f;

        public readonly GameServer Server;
        public readonly HostConsole Console;
        public readonly StringWriter Output = new StringWriter();
        public readonly string PrefsPath;

        public Game(bool withServer = true, string prefsPath = null)
        {
            EngineLoop.Reset();
            SocketManager.CloseAll();
            HistoryManager.GetInstance().ResetHistory();
            Constants.Player.PlayerInfo = null;
            Constants.Poker.TableId = Constants.Poker.TableNumber = Constants.Poker.GameId = Constants.Poker.GameNumber = string.Empty;
            Constants.Poker.TipAmount = 0;

            int port = FreePort();
            Constants.PokerAPI.BaseUrl = "http://127.0.0.1:" + port + "/";
            Constants.PokerAPI.UpdateProfileUrl = Constants.PokerAPI.BaseUrl + "player/updateProfile";
            Constants.PokerAPI.SocketUrl = Constants.PokerAPI.BaseUrl + "socket.io/";

            PrefsPath = prefsPath ?? Path.Combine(Path.GetTempPath(), "poker-prefs-" + Guid.NewGuid().ToString("N") + ".txt");
            PlayerPrefs.FilePath = PrefsPath;
            AndroidJavaClass.GalleryImagePath = Scenes.PlaceholderPngPath;

            if (withServer)
            {
                Server = new GameServer("127.0.0.1", port);
            }
            Console = new HostConsole(Output, Server);

            Scenes.Register();
            SceneManager.LoadScene(Scenes.MainSceneName);
            Tick(0.5f);
        }

        public UIManager UI
        {
            get { return UIManager.Instance; }
        }

        /// <summary>Runs frames for that many seconds of game time.</summary>
        public void Tick(float seconds)
        {
            for (float t = 0; t < seconds; t += Step)
            {
                EngineLoop.Tick(Step);
            }
        }

        /// <summary>Runs frames until the condition holds; fails after maxSeconds.</summary>
        public void TickUntil(Func<bool> condition, float maxSeconds = 10f)
        {
            for (float t = 0; t < maxSeconds; t += Step)
            {
                if (condition())
                {
                    return;
                }
                EngineLoop.Tick(Step);
            }
            Assert.Fail("timed out waiting; screen:\n" + Console.Screen());
        }

        /// <summary>
        /// Runs frames until the condition holds; fails after 10 real seconds. HTTP and file reads end
        /// in real time, not in frames.
        /// </summary>
        public void TickUntilLoaded(Func<bool> condition)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "not loaded; screen:\n" + Console.Screen());
                EngineLoop.Tick(Step);
            }
        }

        /// <summary>Runs console commands as the host takes them, one a line; wait runs frames.</summary>
        public void Run(params string[] lines)
        {
            foreach (string line in lines)
            {
                Tick(Console.Execute(line));
                EngineLoop.Tick(Step);
            }
        }

        /// <summary>The text of UIManager's message box, or null while it is closed.</summary>
        public string Message
        {
            get { return UI.IsMessagePanelOpen ? UI.txtMessage.text : null; }
        }

        /// <summary>Waits for the socket to open and the loader to close.</summary>
        public void WaitForConnection()
        {
            TickUntil(() => UI.socketManager.State == SocketManager.States.Open && !UI.IsLoadingSomething);
        }

        /// <summary>Logs in through the login panel and waits for the lobby with its stakes.</summary>
        public void Login(string username = "demo_user", string password = "123456")
        {
            WaitForConnection();
            Run("type LoginPanel.inputFieldUsername " + username, "type LoginPanel.inputFieldPassword " + password,
                "tap LoginPanel.OnLoginButtonTap");
            TickUntil(() => UI.lobbyPanel.gameObject.activeInHierarchy && !UI.IsLoadingSomething);
        }

        /// <summary>
        /// Logs in (unless logged in), runs the lobby commands, submits the cash game form with that
        /// buy-in (0: the min buy-in) and waits for the own seat.
        /// </summary>
        public PokerPlayer SitAtCashTable(long buyin = 0, params string[] lobbyCommands)
        {
            if (Constants.Player.PlayerInfo == null)
            {
                Login();
            }
            Run(lobbyCommands);
            Run(buyin > 0 ? "type LobbyPanel.inputFieldBuyin " + buyin : "set LobbyPanel.toggleMinBuyin on", "tap LobbyPanel.btnSubmit");
            TickUntil(() => UI.texasGamePanel.GetOwnPlayer() != null);
            return UI.texasGamePanel.GetOwnPlayer();
        }

        /// <summary>The server's UpdatePlayerChips to the player (demo_user) outside a table.</summary>
        public void SetChips(long chips)
        {
            Server.EmitToPlayerTable("UpdatePlayerChips", new Dictionary<string, object> { { "playerId", "player1" }, { "chips", chips } });
            TickUntil(() => Constants.Player.PlayerInfo.chips == chips);
        }

        /// <summary>Seats bob (1,000 chips) beside the player, at seat 1, and waits for him.</summary>
        public PokerPlayer SeatBob()
        {
            Run("seat bob 1000");
            TexasGameManager table = UI.texasGamePanel;
            PokerPlayer bob = (UI.lobbyPanel.gameType == GameType.Texas ? table.playersList : table.OMAPlayersList)[1];
            TickUntil(() => bob.gameObject.activeSelf);
            return bob;
        }

        /// <summary>The server sends the event to the player's table: the room id, then the payload (JSON values).</summary>
        public void Emit(string eventName, string payload = null)
        {
            Run("emit " + eventName + " \"" + Constants.Poker.TableId + "\"" + (payload == null ? string.Empty : " " + payload));
        }

        /// <summary>Leaves the table (lobby, yes) and waits for the lobby.</summary>
        public void LeaveTable()
        {
            Run("tap TexasGameManager.btnLobby", "tap UIManager.OnConfirmationYesButtonTap");
            TickUntil(() => UI.lobbyPanel.gameObject.activeInHierarchy && !UI.IsLoadingSomething);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
            SocketManager.CloseAll();
            if (Server != null)
            {
                Server.Stop();
            }
            PlayerPrefs.FilePath = null;
            File.Delete(PrefsPath);
        }

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
