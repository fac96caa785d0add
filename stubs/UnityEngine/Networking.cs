// Stands in for the Unity engine: WWW, WWWForm and UnityEngine.Networking.UnityWebRequest, doing real HTTP with
// HttpClient on a background task (and reading file:// URLs); a coroutine that yields them waits until they are done.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    #region WWWForm
    /// <summary>
    /// Form fields and files: multipart/form-data when it holds a file, url-encoded otherwise (as Unity's).
    /// </summary>
    public class WWWForm
    {
        private readonly List<string> names = new List<string>();
        private readonly List<byte[]> contents = new List<byte[]>();
        private readonly List<string> fileNames = new List<string>();
        private readonly List<string> mimeTypes = new List<string>();
        private readonly string boundary = "----UnityFormBoundary" + Guid.NewGuid().ToString("N");
        private bool containsFiles;

        public void AddField(string fieldName, string value)
        {
            names.Add(fieldName);
            contents.Add(Encoding.UTF8.GetBytes(value ?? string.Empty));
            fileNames.Add(null);
            mimeTypes.Add("text/plain; charset=\"utf-8\"");
        }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            names.Add(fieldName);
            this.contents.Add(contents ?? new byte[0]);
            fileNames.Add(fileName ?? "file.dat");
            mimeTypes.Add(mimeType ?? "application/octet-stream");
            containsFiles = true;
        }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                result["Content-Type"] = containsFiles
                    ? "multipart/form-data; boundary=" + boundary
                    : "application/x-www-form-urlencoded";
                return result;
            }
        }

        public byte[] data
        {
            get
            {
                MemoryStream body = new MemoryStream();
                if (!containsFiles)
                {
                    for (int i = 0; i < names.Count; i++)
                    {
                        string pair = (i > 0 ? "&" : string.Empty) + WebUtility.UrlEncode(names[i]) + "="
                            + WebUtility.UrlEncode(Encoding.UTF8.GetString(contents[i]));
                        Write(body, pair);
                    }
                    return body.ToArray();
                }
                for (int i = 0; i < names.Count; i++)
                {
                    Write(body, "--" + boundary + "\r\n");
                    string disposition = "Content-Disposition: form-data; name=\"" + names[i] + "\"";
                    if (fileNames[i] != null)
                    {
                        disposition += "; filename=\"" + fileNames[i] + "\"";
                    }
                    Write(body, disposition + "\r\n");
                    Write(body, "Content-Type: " + mimeTypes[i] + "\r\n\r\n");
                    body.Write(contents[i], 0, contents[i].Length);
                    Write(body, "\r\n");
                }
                Write(body, "--" + boundary + "--\r\n");
                return body.ToArray();
            }
        }

        private static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
    #endregion

    #region Web
    /// <summary>
    /// The HTTP work shared by WWW and UnityWebRequest: runs on a background task and records the outcome.
    /// </summary>
    internal sealed class WebTransfer
    {
        private static readonly HttpClient client = new HttpClient();
        private volatile bool _done;

        internal byte[] bytes;
        internal string error;
        internal long responseCode;
        internal bool networkError;

        internal bool done
        {
            get { return _done; }
        }

        internal void Start(string method, string url, byte[] body, Dictionary<string, string> headers)
        {
            Task.Run(async delegate
            {
                try
                {
                    if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        ReadFile(url.Substring("file://".Length));
                        return;
                    }
                    using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), url))
                    {
                        if (body != null)
                        {
                            request.Content = new ByteArrayContent(body);
                        }
                        if (headers != null)
                        {
                            foreach (KeyValuePair<string, string> header in headers)
                            {
                                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                                {
                                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                                }
                            }
                        }
                        using (HttpResponseMessage response = await client.SendAsync(request))
                        {
                            bytes = await response.Content.ReadAsByteArrayAsync();
                            responseCode = (long)response.StatusCode;
                            if (!response.IsSuccessStatusCode)
                            {
                                error = (int)response.StatusCode + " " + response.ReasonPhrase;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    networkError = true;
                    error = e is AggregateException && e.InnerException != null ? e.InnerException.Message : e.Message;
                }
                finally
                {
                    _done = true;
                }
            });
        }

        private void ReadFile(string path)
        {
            try
            {
                bytes = File.ReadAllBytes(Uri.UnescapeDataString(path));
                responseCode = 200;
            }
            catch (Exception e)
            {
                networkError = true;
                error = "Couldn't open file " + path + ": " + e.Message;
            }
            finally
            {
                _done = true;
            }
        }
    }

    /// <summary>
    /// Downloads a URL (http, https or file://) when made; a coroutine may yield it until it is done.
    /// </summary>
    public class WWW : IAsyncWait, IDisposable
    {
        private readonly string _url;
        private readonly WebTransfer transfer = new WebTransfer();
        private Texture2D _texture;

        public WWW(string url)
        {
            _url = url;
            transfer.Start("GET", url, null, null);
        }

        public string url
        {
            get { return _url; }
        }

        /// <summary>
        /// Null on success; the failure, or "code reason" for an HTTP error status.
        /// </summary>
        public string error
        {
            get { return transfer.done ? transfer.error : null; }
        }

        public string text
        {
            get { return transfer.done && transfer.bytes != null ? Encoding.UTF8.GetString(transfer.bytes) : string.Empty; }
        }

        /// <summary>
        /// The downloaded image (null while loading or after an error).
        /// </summary>
        public Texture2D texture
        {
            get
            {
                if (!transfer.done || transfer.error != null || transfer.bytes == null)
                {
                    return null;
                }
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(transfer.bytes);
                }
                return _texture;
            }
        }

        bool IAsyncWait.Finished
        {
            get { return transfer.done; }
        }

        /// <summary>
        /// Nothing native is held here: the download ends on its own.
        /// </summary>
        public void Dispose()
        {
        }
    }
    #endregion
}

namespace UnityEngine.Networking
{
    /// <summary>
    /// Yielded by a coroutine until the request is done.
    /// </summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequest request;

        internal override bool IsDoneNow()
        {
            return request.isDone;
        }
    }

    public class DownloadHandler
    {
        internal WebTransfer transfer;

        public bool isDone
        {
            get { return transfer != null && transfer.done; }
        }

        public byte[] data
        {
            get { return isDone ? transfer.bytes : null; }
        }

        public string text
        {
            get { return isDone && transfer.bytes != null ? Encoding.UTF8.GetString(transfer.bytes) : string.Empty; }
        }
    }

    /// <summary>
    /// One HTTP request; Send starts it.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private readonly string url;
        private readonly string method;
        private readonly byte[] body;
        private readonly Dictionary<string, string> headers;
        private readonly WebTransfer transfer = new WebTransfer();
        private readonly DownloadHandler _downloadHandler = new DownloadHandler();
        private bool sent;

        private UnityWebRequest(string url, string method, byte[] body, Dictionary<string, string> headers)
        {
            this.url = url;
            this.method = method;
            this.body = body;
            this.headers = headers;
            _downloadHandler.transfer = transfer;
        }

        /// <summary>
        /// A POST of the form's data with its content type.
        /// </summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            return new UnityWebRequest(uri, "POST", formData.data, formData.headers);
        }

        /// <summary>
        /// A second Send starts nothing new here and only returns another operation on the same
        /// transfer. Unity throws InvalidOperationException when a request that was already sent is
        /// sent again.
        /// </summary>
        public AsyncOperation Send()
        {
            if (!sent)
            {
                sent = true;
                transfer.Start(method, url, body, headers);
            }
            return new UnityWebRequestAsyncOperation { request = this };
        }

        public bool isDone
        {
            get { return sent && transfer.done; }
        }

        public bool isNetworkError
        {
            get { return isDone && transfer.networkError; }
        }

        public bool isHttpError
        {
            get { return isDone && !transfer.networkError && transfer.responseCode >= 400; }
        }

        /// <summary>
        /// A header sent with the request; Send has not started it yet.
        /// </summary>
        public void SetRequestHeader(string name, string value)
        {
            // No check is made here, so a header set after Send only changes the dictionary the
            // transfer may already have read. Unity throws InvalidOperationException for a header
            // set after the request was sent.
            headers[name] = value;
        }

        public string error
        {
            get
            {
                if (!isDone)
                {
                    return null;
                }
                if (transfer.networkError)
                {
                    return transfer.error;
                }
                return transfer.responseCode >= 400 ? "HTTP/1.1 " + transfer.error : null;
            }
        }

        public DownloadHandler downloadHandler
        {
            get { return _downloadHandler; }
        }

        /// <summary>
        /// This is empty here: a running transfer goes on and is not aborted, while Unity's Dispose
        /// aborts a request still in progress.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
