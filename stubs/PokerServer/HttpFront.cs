// Stands in for the game's server's HTTP side, on loopback at the socket's port: GET uploads/<file>
// gives a saved profile picture, POST player/updateProfile takes the profile form (multipart, with
// its picture) of the player whose login token its Authorization header carries and answers
// {status, message, result: player}, or 401 without such a token.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using BestHTTP.JSON;

namespace PokerServer
{
    /// <summary>The HTTP listener; its callbacks run on pool threads, so GameServer locks what they touch.</summary>
    internal class HttpFront
    {
        #region Fields

        private readonly GameServer server;
        private readonly HttpListener listener = new HttpListener();

        #endregion

        public HttpFront(GameServer server, string host, int port)
        {
            this.server = server;
            listener.Prefixes.Add("http://" + host + ":" + port + "/");
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            try
            {
                listener.Close();
            }
            catch (Exception)
            {
                // Already closed.
            }
        }

        #region Requests

        private void OnContext(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(result);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                // Stopped.
                return;
            }

            try
            {
                Handle(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("PokerServer HTTP: " + e.Message);
                try
                {
                    context.Response.StatusCode = 500;
                    context.Response.Close();
                }
                catch (Exception)
                {
                    // The client has gone.
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimStart('/');

            if (request.HttpMethod == "GET" && path.StartsWith("uploads/", StringComparison.Ordinal))
            {
                byte[] picture = server.GetPicture(path.Substring("uploads/".Length));
                if (picture != null)
                {
                    Send(context, 200, "image/png", picture);
                    return;
                }
            }
            else if (request.HttpMethod == "POST" && path == "player/updateProfile")
            {
                byte[] body;
                using (MemoryStream stream = new MemoryStream())
                {
                    request.InputStream.CopyTo(stream);
                    body = stream.ToArray();
                }

                Dictionary<string, string> fields = new Dictionary<string, string>();
                Dictionary<string, byte[]> files = new Dictionary<string, byte[]>();
                ParseMultipart(body, HeaderValue(request.ContentType ?? string.Empty, "boundary"), fields, files);

                byte[] picture;
                files.TryGetValue("profilePic", out picture);
                Dictionary<string, object> response = server.UpdateProfileFromForm(request.Headers["Authorization"], fields, picture);
                if (response == null)
                {
                    Send(context, 401, "text/plain", Encoding.UTF8.GetBytes("Unauthorized"));
                    return;
                }
                Send(context, 200, "application/json", Encoding.UTF8.GetBytes(Json.Encode(response)));
                return;
            }

            Send(context, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
        }

        private static void Send(HttpListenerContext context, int status, string contentType, byte[] body)
        {
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        #endregion

        #region Form parsing

        /// <summary>Text parts go to fields, parts with a filename to files, by their names.</summary>
        private static void ParseMultipart(byte[] body, string boundary, Dictionary<string, string> fields,
            Dictionary<string, byte[]> files)
        {
            if (boundary == null)
            {
                return;
            }

            byte[] delimiter = Encoding.ASCII.GetBytes("--" + boundary);
            byte[] headerEnd = Encoding.ASCII.GetBytes("\r\n\r\n");
            int position = IndexOf(body, delimiter, 0);

            while (position >= 0)
            {
                int start = position + delimiter.Length;
                if (start + 1 < body.Length && body[start] == '-' && body[start + 1] == '-')
                {
                    break;
                }

                if (start + 1 < body.Length && body[start] == '\r' && body[start + 1] == '\n')
                {
                    start += 2;
                }

                int next = IndexOf(body, delimiter, start);
                if (next < 0)
                {
                    break;
                }

                int end = next;
                if (end >= 2 && body[end - 2] == '\r' && body[end - 1] == '\n')
                {
                    end -= 2;
                }

                int headersEnd = IndexOf(body, headerEnd, start);
                if (headersEnd >= 0 && headersEnd <= end)
                {
                    string headers = Encoding.UTF8.GetString(body, start, headersEnd - start);
                    int dataStart = headersEnd + headerEnd.Length;
                    byte[] data = new byte[Math.Max(0, end - dataStart)];
                    Array.Copy(body, dataStart, data, 0, data.Length);

                    string name = HeaderValue(headers, "name");
                    if (name != null)
                    {
                        if (HeaderValue(headers, "filename") != null)
                        {
                            files[name] = data;
                        }
                        else
                        {
                            fields[name] = Encoding.UTF8.GetString(data);
                        }
                    }
                }

                position = next;
            }
        }

        /// <summary>A header parameter (a part's name or filename, the form's boundary), quoted or not; null when absent.</summary>
        private static string HeaderValue(string headers, string parameter)
        {
            Match match = Regex.Match(headers, "[;\\s]" + parameter + "=(\"([^\"]*)\"|[^;\\s]+)", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                return null;
            }

            return match.Groups[2].Success ? match.Groups[2].Value : match.Groups[1].Value;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = Math.Max(0, from); i <= data.Length - pattern.Length; i++)
            {
                int k = 0;
                while (k < pattern.Length && data[i + k] == pattern[k])
                {
                    k++;
                }

                if (k == pattern.Length)
                {
                    return i;
                }
            }

            return -1;
        }

        #endregion
    }
}
