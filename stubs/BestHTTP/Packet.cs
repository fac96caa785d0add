// Stand-in for BestHTTP's Socket.IO Packet: one event or acknowledgement as it came over the wire,
// its JSON payload ["EventName",arg1,...] for an event and [arg1,...] for an ack.
using System.Collections.Generic;
using BestHTTP.JSON;

namespace BestHTTP.SocketIO
{
    /// <summary>A received Socket.IO packet.</summary>
    public sealed class Packet
    {
        #region Data Members
        private readonly string _payload;
        private readonly bool _hasEventName;
        #endregion

        internal Packet(string payload, bool hasEventName)
        {
            _payload = payload;
            _hasEventName = hasEventName;
        }

        #region Public Methods

        /// <summary>The packet's JSON payload.</summary>
        public override string ToString()
        {
            return _payload;
        }

        /// <summary>
        /// The payload without the event name and the comma after it: ["Tip",a,b] gives [a,b]. With
        /// removeArrayMarks the outer brackets go too: a,b.
        /// </summary>
        public string RemoveEventName(bool removeArrayMarks)
        {
            string result = _payload;

            if (_hasEventName && result.Length > 1 && result[0] == '[' && result[1] == '"')
            {
                int end = EndOfString(result, 1);

                if (end < result.Length && result[end] == ',')
                {
                    end++;
                }

                result = "[" + result.Substring(end);
            }

            if (removeArrayMarks && result.Length >= 2 && result[0] == '[' && result[result.Length - 1] == ']')
            {
                result = result.Substring(1, result.Length - 2);
            }

            return result;
        }

        #endregion

        #region Internal Methods

        /// <summary>The JSON payload of an event: ["EventName",arg1,...].</summary>
        internal static string EventPayload(string eventName, object[] args)
        {
            List<object> payload = new List<object>();
            payload.Add(eventName);

            if (args != null)
            {
                payload.AddRange(args);
            }

            return Json.Encode(payload);
        }

        #endregion

        #region Private Methods

        /// <summary>The index just after the JSON string that starts at start.</summary>
        private static int EndOfString(string text, int start)
        {
            int i = start + 1;

            while (i < text.Length)
            {
                if (text[i] == '\\')
                {
                    i += 2;
                    continue;
                }

                if (text[i] == '"')
                {
                    return i + 1;
                }

                i++;
            }

            return text.Length;
        }

        #endregion
    }
}
