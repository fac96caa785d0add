// Stand-in for BestHTTP's Socket.IO callback delegates (BestHTTP.SocketIO.Events): the handler of an
// event and the handler of a server's acknowledgement of an emit.
using BestHTTP.SocketIO;

namespace BestHTTP.SocketIO.Events
{
    /// <summary>Handles an event that arrived on a socket; args are the decoded JSON arguments.</summary>
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    /// <summary>Handles the server's answer to an emit; args are the decoded JSON arguments.</summary>
    public delegate void SocketIOAckCallback(Socket socket, Packet packet, params object[] args);
}
