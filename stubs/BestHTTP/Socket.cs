// Stand-in for BestHTTP's Socket.IO Socket: one namespace ("/", "/omaha", ...) of a SocketManager's
// connection. On/Off register event handlers; Emit sends an event, optionally asking for the
// server's acknowledgement. Handlers run on the main thread when the manager dispatches.
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO.Events;

namespace BestHTTP.SocketIO
{
    /// <summary>A namespace of a Socket.IO connection.</summary>
    public sealed class Socket
    {
        #region Data Members
        private readonly Dictionary<string, List<SocketIOCallback>> _handlers = new Dictionary<string, List<SocketIOCallback>>();
        private readonly SocketManager _manager;
        private readonly string _namespace;
        #endregion

        internal Socket(SocketManager manager, string nsp)
        {
            _manager = manager;
            _namespace = nsp;
        }

        #region Properties

        /// <summary>The namespace, e.g. "/" or "/omaha".</summary>
        public string Namespace
        {
            get { return _namespace; }
        }

        /// <summary>True after "connect" reached this socket, until the connection closes.</summary>
        internal bool IsOpen { get; set; }

        #endregion

        #region Public Methods

        /// <summary>Adds a handler for an event ("connect", "disconnect", "error" or a server event).</summary>
        public void On(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;

            if (!_handlers.TryGetValue(eventName, out list))
            {
                list = new List<SocketIOCallback>();
                _handlers[eventName] = list;
            }

            list.Add(callback);
        }

        /// <summary>Removes a handler added with On.</summary>
        public void Off(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;

            if (_handlers.TryGetValue(eventName, out list))
            {
                list.RemoveAll(handler => handler == callback);
            }
        }

        /// <summary>Sends an event; callback gets the server's acknowledgement.</summary>
        public void Emit(string eventName, SocketIOAckCallback callback, params object[] args)
        {
            _manager.QueueFromClient(this, eventName, Packet.EventPayload(eventName, args), callback);
        }

        /// <summary>Sends an event without asking for an acknowledgement.</summary>
        public void Emit(string eventName, params object[] args)
        {
            Emit(eventName, (SocketIOAckCallback)null, args);
        }

        #endregion

        #region Internal Methods

        /// <summary>Runs the handlers of an event the client raises itself ("connect", "disconnect", "error").</summary>
        internal void Raise(string eventName, params object[] args)
        {
            Raise(eventName, new Packet(Packet.EventPayload(eventName, args), true), args);
        }

        /// <summary>Runs the handlers of an event; one that throws is logged and the next still runs.</summary>
        internal void Raise(string eventName, Packet packet, object[] args)
        {
            List<SocketIOCallback> list;

            if (!_handlers.TryGetValue(eventName, out list) || list.Count == 0)
            {
                return;
            }

            foreach (SocketIOCallback handler in list.ToArray())
            {
                try
                {
                    handler(this, packet, args);
                }
                catch (Exception e)
                {
                    UnityEngine.Debug.LogError("Socket.IO handler of \"" + eventName + "\" on " + _namespace + " threw: " + e);
                }
            }
        }

        /// <summary>Runs the handler of an acknowledgement; if it throws, that is logged.</summary>
        internal void RaiseAck(string eventName, SocketIOAckCallback callback, Packet packet, object[] args)
        {
            try
            {
                callback(this, packet, args);
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogError("Socket.IO ack handler of \"" + eventName + "\" on " + _namespace + " threw: " + e);
            }
        }

        #endregion
    }
}
