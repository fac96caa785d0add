// Stand-in for the network between BestHTTP's Socket.IO client and the game's server: the game
// server stand-in (stubs/PokerServer) runs in the same process and registers itself here for a
// host and port. A SocketManager whose URL names that host and port connects to it; with none
// registered, its sockets get "error". Arguments cross as JSON text, as on the wire.
using System;
using System.Collections.Generic;

namespace BestHTTP.SocketIO
{
    /// <summary>A server that answers Socket.IO connections in this process.</summary>
    public interface IInProcessServer
    {
        /// <summary>A client's connection opened (called during dispatch, before "connect" reaches the client).</summary>
        void OnConnect(ServerConnection connection);

        /// <summary>The connection closed: the client closed it, or the server dropped it.</summary>
        void OnDisconnect(ServerConnection connection);

        /// <summary>
        /// An event from the client on a namespace ("/", "/omaha", "/tournament"). args are decoded
        /// JSON (Dictionary&lt;string,object&gt;, List&lt;object&gt;, double, string, bool, null).
        /// ack is null when the client asked for no answer; else calling it sends the ack packet.
        /// </summary>
        void OnEvent(ServerConnection connection, string nsp, string eventName, object[] args, Action<object[]> ack);

        /// <summary>Time passes: called once per dispatch with the frame's seconds, before packets are handled.</summary>
        void Tick(float deltaSeconds);
    }

    /// <summary>The server's side of one client connection.</summary>
    public class ServerConnection
    {
        /// <summary>Whatever the server keeps for this connection (its logged-in player).</summary>
        public object Tag;

        internal readonly SocketManager Manager;

        internal ServerConnection(SocketManager manager)
        {
            Manager = manager;
        }

        /// <summary>True until the connection closes.</summary>
        public bool IsOpen { get; internal set; } = true;

        /// <summary>Queues an event to the client on a namespace; it arrives at the client's next dispatch.</summary>
        public void Send(string nsp, string eventName, params object[] args)
        {
            if (IsOpen)
            {
                Manager.QueueFromServer(this, nsp, eventName, args);
            }
        }

        /// <summary>Drops the connection from the server's side: the client's sockets get "disconnect".</summary>
        public void Drop()
        {
            if (IsOpen)
            {
                Manager.DropFromServer(this);
            }
        }
    }

    /// <summary>The registry of in-process servers by host and port.</summary>
    public static class InProcessServers
    {
        private static readonly Dictionary<string, IInProcessServer> servers = new Dictionary<string, IInProcessServer>();

        public static void Register(string host, int port, IInProcessServer server)
        {
            lock (servers)
            {
                servers[Key(host, port)] = server;
            }
        }

        public static void Unregister(string host, int port)
        {
            lock (servers)
            {
                servers.Remove(Key(host, port));
            }
        }

        public static IInProcessServer Find(string host, int port)
        {
            lock (servers)
            {
                IInProcessServer server;
                return servers.TryGetValue(Key(host, port), out server) ? server : null;
            }
        }

        /// <summary>Every registered server once (SocketManager.DispatchAll hands each the frame's time).</summary>
        internal static List<IInProcessServer> All()
        {
            lock (servers)
            {
                List<IInProcessServer> all = new List<IInProcessServer>();

                foreach (IInProcessServer server in servers.Values)
                {
                    if (!all.Contains(server))
                    {
                        all.Add(server);
                    }
                }

                return all;
            }
        }

        private static string Key(string host, int port)
        {
            return host.ToLowerInvariant() + ":" + port;
        }
    }
}
