// Stand-in for BestHTTP's Socket.IO SocketManager: one connection to a server, shared by the
// sockets of its namespaces. Here the server is the in-process one registered for the URL's host
// and port (InProcessServer.cs); packets both ways are queued and handled in DispatchAll, which the
// engine stand-in calls once a frame on the main thread, as BestHTTP dispatches in Unity's frame.
using System;
using System.Collections.Generic;
using BestHTTP.JSON;
using BestHTTP.SocketIO.Events;

namespace BestHTTP.SocketIO
{
    /// <summary>A Socket.IO connection and its namespaces.</summary>
    public sealed class SocketManager
    {
        /// <summary>The states of the connection.</summary>
        public enum States
        {
            Initial,
            Closed,
            Opening,
            Open,
            Paused,
            Reconnecting
        }

        #region Data Members

        /// <summary>Guards the queues and the list of managers: the server may send from its HTTP threads.</summary>
        private static readonly object sync = new object();
        private static readonly List<SocketManager> managers = new List<SocketManager>();

        private readonly Uri _uri;
        private readonly Dictionary<string, Socket> _sockets = new Dictionary<string, Socket>();
        private readonly List<Outgoing> _outgoing = new List<Outgoing>();
        private readonly List<Incoming> _incoming = new List<Incoming>();
        private States _state = States.Initial;
        private bool _openPending;
        private IInProcessServer _server;
        private ServerConnection _connection;

        /// <summary>An event emitted by the client, waiting for the next dispatch.</summary>
        private class Outgoing
        {
            public Socket Socket;
            public string EventName;
            public string Payload;
            public SocketIOAckCallback Callback;
        }

        /// <summary>An event or ack from the server, or the server's drop, waiting for the next dispatch.</summary>
        private class Incoming
        {
            public ServerConnection Connection;
            public bool IsDrop;
            public string Namespace;
            public string EventName;
            public string Payload;
            public Socket AckSocket;
            public SocketIOAckCallback AckCallback;
        }

        #endregion

        /// <summary>Makes the manager and starts connecting: the connection opens at the next dispatch.</summary>
        public SocketManager(Uri uri)
        {
            _uri = uri;
            GetSocket("/");

            lock (sync)
            {
                managers.Add(this);
            }

            Open();
        }

        #region Properties

        /// <summary>The state of the connection.</summary>
        public States State
        {
            get { return _state; }
        }

        /// <summary>The socket of the root namespace "/".</summary>
        public Socket Socket
        {
            get { return GetSocket("/"); }
        }

        /// <summary>The socket of a namespace, e.g. "/omaha".</summary>
        public Socket this[string nsp]
        {
            get { return GetSocket(nsp); }
        }

        #endregion

        #region Public Methods

        /// <summary>The socket of a namespace; the same object every time for the same namespace.</summary>
        public Socket GetSocket(string nsp)
        {
            Socket socket;

            if (!_sockets.TryGetValue(nsp, out socket))
            {
                socket = new Socket(this, nsp);
                _sockets[nsp] = socket;
            }

            return socket;
        }

        /// <summary>Connects again when closed (or not yet opened); the connection opens at the next dispatch.</summary>
        public void Open()
        {
            if (_state == States.Initial || _state == States.Closed)
            {
                _state = States.Opening;
                _openPending = true;
            }
        }

        /// <summary>Closes the connection; the server is told at once. Packets not yet handled are dropped.</summary>
        public void Close()
        {
            ServerConnection connection = _connection;
            IInProcessServer server = _server;

            lock (sync)
            {
                _outgoing.Clear();
                _incoming.Clear();
                _connection = null;
                _server = null;
                _openPending = false;
                _state = States.Closed;

                if (connection != null)
                {
                    connection.IsOpen = false;
                }
            }

            foreach (Socket socket in _sockets.Values)
            {
                socket.IsOpen = false;
            }

            if (connection != null)
            {
                CallServer(() => server.OnDisconnect(connection));
            }
        }

        /// <summary>
        /// One dispatch (the engine stand-in calls it once a frame): each registered server gets the time,
        /// then each manager opens a pending connection ("connect", or "error" when no server is there),
        /// hands its queued events to the server, and runs the handlers of what the server sent.
        /// </summary>
        public static void DispatchAll(float deltaTime)
        {
            foreach (IInProcessServer server in InProcessServers.All())
            {
                CallServer(() => server.Tick(deltaTime));
            }

            SocketManager[] live;

            lock (sync)
            {
                live = managers.ToArray();
            }

            foreach (SocketManager manager in live)
            {
                manager.OpenPending();
                manager.SendOutgoing();
                manager.HandleIncoming();
            }
        }

        /// <summary>Closes and forgets every manager (between tests).</summary>
        public static void CloseAll()
        {
            SocketManager[] live;

            lock (sync)
            {
                live = managers.ToArray();
                managers.Clear();
            }

            foreach (SocketManager manager in live)
            {
                manager.Close();
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>An event from a socket of this manager; it goes to the server at the next dispatch with an open connection.</summary>
        internal void QueueFromClient(Socket socket, string eventName, string payload, SocketIOAckCallback callback)
        {
            lock (sync)
            {
                _outgoing.Add(new Outgoing { Socket = socket, EventName = eventName, Payload = payload, Callback = callback });
            }
        }

        /// <summary>An event from the server (ServerConnection.Send); handled at the next dispatch.</summary>
        internal void QueueFromServer(ServerConnection connection, string nsp, string eventName, object[] args)
        {
            string json = Packet.EventPayload(eventName, args);

            lock (sync)
            {
                if (connection.IsOpen && connection == _connection)
                {
                    _incoming.Add(new Incoming { Connection = connection, Namespace = nsp, EventName = eventName, Payload = json });
                }
            }
        }

        /// <summary>The server dropped the connection (ServerConnection.Drop): the sockets learn it at the next dispatch.</summary>
        internal void DropFromServer(ServerConnection connection)
        {
            lock (sync)
            {
                if (!connection.IsOpen)
                {
                    return;
                }

                connection.IsOpen = false;

                if (connection == _connection)
                {
                    _incoming.Add(new Incoming { Connection = connection, IsDrop = true });
                }
            }
        }

        #endregion

        #region Private Methods

        private void OpenPending()
        {
            if (_openPending)
            {
                _openPending = false;
                IInProcessServer server = InProcessServers.Find(_uri.Host, _uri.Port);

                if (server == null)
                {
                    _state = States.Closed;
                    string message = "No server answers at " + _uri.Host + ":" + _uri.Port;

                    foreach (Socket socket in new List<Socket>(_sockets.Values))
                    {
                        socket.Raise("error", message);
                    }

                    return;
                }

                ServerConnection connection = new ServerConnection(this);

                lock (sync)
                {
                    _server = server;
                    _connection = connection;
                    _state = States.Open;
                }

                CallServer(() => server.OnConnect(connection));
            }

            if (_state != States.Open)
            {
                return;
            }

            // Every socket not yet connected gets "connect": all of them after the connection opened,
            // and a namespace's socket made later on an open connection.
            foreach (Socket socket in new List<Socket>(_sockets.Values))
            {
                if (!socket.IsOpen && _state == States.Open)
                {
                    socket.IsOpen = true;
                    socket.Raise("connect");
                }
            }
        }

        private void SendOutgoing()
        {
            Outgoing[] batch;
            ServerConnection connection;
            IInProcessServer server;

            lock (sync)
            {
                connection = _connection;
                server = _server;

                if (_state != States.Open || connection == null || !connection.IsOpen || _outgoing.Count == 0)
                {
                    return;
                }

                batch = _outgoing.ToArray();
                _outgoing.Clear();
            }

            foreach (Outgoing item in batch)
            {
                if (!connection.IsOpen)
                {
                    return;
                }

                List<object> decoded = Json.Decode(item.Payload) as List<object>;
                object[] args = decoded.GetRange(1, decoded.Count - 1).ToArray();
                Action<object[]> ack = item.Callback == null ? null : MakeAck(connection, item);
                CallServer(() => server.OnEvent(connection, item.Socket.Namespace, item.EventName, args, ack));
            }
        }

        /// <summary>The server's answer to one emit: queued once, as an ack packet [arg1,...].</summary>
        private Action<object[]> MakeAck(ServerConnection connection, Outgoing item)
        {
            bool answered = false;

            return delegate (object[] args)
            {
                string json = Json.Encode(args ?? new object[0]);

                lock (sync)
                {
                    if (answered || !connection.IsOpen || connection != _connection)
                    {
                        return;
                    }

                    answered = true;
                    _incoming.Add(new Incoming
                    {
                        Connection = connection,
                        EventName = item.EventName,
                        Payload = json,
                        AckSocket = item.Socket,
                        AckCallback = item.Callback
                    });
                }
            };
        }

        private void HandleIncoming()
        {
            Incoming[] batch;

            lock (sync)
            {
                if (_incoming.Count == 0)
                {
                    return;
                }

                batch = _incoming.ToArray();
                _incoming.Clear();
            }

            foreach (Incoming item in batch)
            {
                if (item.Connection != _connection)
                {
                    continue;
                }

                if (item.IsDrop)
                {
                    Dropped(item.Connection);
                    continue;
                }

                List<object> decoded = Json.Decode(item.Payload) as List<object>;

                if (item.AckCallback != null)
                {
                    item.AckSocket.RaiseAck(item.EventName, item.AckCallback, new Packet(item.Payload, false), decoded.ToArray());
                    continue;
                }

                Socket socket;

                if (_sockets.TryGetValue(item.Namespace, out socket))
                {
                    socket.Raise(item.EventName, new Packet(item.Payload, true), decoded.GetRange(1, decoded.Count - 1).ToArray());
                }
            }
        }

        /// <summary>The server dropped the connection: Closed, "disconnect" on each socket, then the server is told.</summary>
        private void Dropped(ServerConnection connection)
        {
            IInProcessServer server = _server;

            lock (sync)
            {
                _connection = null;
                _server = null;
                _state = States.Closed;
            }

            foreach (Socket socket in new List<Socket>(_sockets.Values))
            {
                socket.IsOpen = false;
                socket.Raise("disconnect");
            }

            CallServer(() => server.OnDisconnect(connection));
        }

        /// <summary>Calls the server; what it throws is logged, so one bad event does not stop the frame.</summary>
        private static void CallServer(Action call)
        {
            try
            {
                call();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("In-process server threw: " + e);
            }
        }

        #endregion
    }
}
