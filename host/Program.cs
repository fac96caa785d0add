// The host: does Unity's part for the game. It starts the game server stand-in, registers the
// scenes, loads scene 0 and runs frames in real time while taking console commands from stdin.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using PokerServer;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        #region Private Data Members

        private const double FrameSeconds = 1.0 / 60.0;

        /// <summary>
        /// The longest frame step; a slow frame (a breakpoint, a busy machine) does not jump time further.
        /// </summary>
        private const double MaxFrameSeconds = 0.1;

        #endregion

        /// <summary>
        /// dotnet run --project host [--no-server] [--prefs file]. PlayerPrefs live in the file given by
        /// --prefs, else the POKER_PREFS environment variable, else playerprefs.txt in the current
        /// directory. Commands come one a line on stdin; the end of input quits.
        /// </summary>
        public static int Main(string[] args)
        {
            bool noServer = false;
            string prefsPath = Environment.GetEnvironmentVariable("POKER_PREFS");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--no-server")
                {
                    noServer = true;
                }
                else if (args[i] == "--prefs" && i + 1 < args.Length)
                {
                    prefsPath = args[++i];
                }
                else
                {
                    System.Console.Error.WriteLine("usage: Host [--no-server] [--prefs file]");
                    return 2;
                }
            }

            PlayerPrefs.FilePath = Path.GetFullPath(string.IsNullOrEmpty(prefsPath) ? "playerprefs.txt" : prefsPath);
            AndroidJavaClass.GalleryImagePath = Scenes.PlaceholderPngPath;

            GameServer server = null;
            if (!noServer)
            {
                Uri uri = new Uri(Constants.PokerAPI.BaseUrl);
                server = new GameServer(uri.Host, uri.Port);
            }

            Scenes.Register();
            SceneManager.LoadScene(0);

            HostConsole console = new HostConsole(System.Console.Out, server);
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = System.Console.In.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();

            Stopwatch clock = Stopwatch.StartNew();
            double lastFrame = clock.Elapsed.TotalSeconds;
            double waitUntil = 0;

            while (!Application.HasQuit && !console.QuitRequested)
            {
                // One command between two frames; wait holds the next one back.
                if (clock.Elapsed.TotalSeconds >= waitUntil)
                {
                    string line;
                    if (lines.TryTake(out line))
                    {
                        System.Console.Out.WriteLine("> " + line);
                        float wait = console.Execute(line);
                        waitUntil = clock.Elapsed.TotalSeconds + wait;
                    }
                    else if (lines.IsCompleted)
                    {
                        break;
                    }
                }

                if (console.QuitRequested)
                {
                    break;
                }

                double now = clock.Elapsed.TotalSeconds;
                EngineLoop.Tick((float)Math.Min(now - lastFrame, MaxFrameSeconds));
                lastFrame = now;

                double sleep = lastFrame + FrameSeconds - clock.Elapsed.TotalSeconds;
                if (sleep > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(sleep));
                }
            }

            if (Application.HasQuit)
            {
                System.Console.Out.WriteLine("Application quit.");
            }

            if (server != null)
            {
                server.Stop();
            }
            return 0;
        }
    }
}
