// Stand-in for the engine's web requests: UnityWebRequest (UnityEngine.Networking), WWW and WWWForm, sent over one shared HttpClient.
// One connection a server: the server takes the requests in the order they were sent and the replies come back in that order,
// as they mostly do over a phone's network (on this machine's loopback, parallel connections let a later request overtake one sent before).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    /// <summary>Holds a received body.</summary>
    public class DownloadHandler
    {
        internal byte[] body = Array.Empty<byte>();

        public byte[] data => body;

        public string text => Encoding.UTF8.GetString(body);
    }

    /// <summary>Keeps the whole body in memory.</summary>
    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    /// <summary>Yielded by SendWebRequest; done (on the main thread) when the reply or the failure has arrived.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    /// <summary>
    /// An HTTP request. Any HTTP status is a reply (isHttpError for 400 and above, body kept); a failure to connect sets
    /// isNetworkError and error. The transfer runs on the thread pool; the frame loop completes the operation.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        byte[] uploadBody;
        string uploadContentType;
        UnityWebRequestAsyncOperation operation;

        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbDELETE = "DELETE";

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public DownloadHandler downloadHandler { get; set; }
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public bool isDone => operation != null && operation.isDone;

        public static UnityWebRequest Get(string uri) =>
            new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };

        /// <summary>Has no download handler, as in the engine.</summary>
        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        public static UnityWebRequest Put(string uri, string bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT)
            {
                downloadHandler = new DownloadHandlerBuffer(),
                uploadBody = Encoding.UTF8.GetBytes(bodyData ?? ""),
                uploadContentType = "application/octet-stream"
            };

        /// <summary>Posts the form urlencoded, or as multipart/form-data when it holds binary data.</summary>
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var r = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            if (formData != null)
            {
                r.uploadBody = formData.data;
                r.uploadContentType = formData.headers["Content-Type"];
            }
            return r;
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null)
            {
                throw new InvalidOperationException("UnityWebRequest has already been sent; a request can only be sent once");
            }
            operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task task = Run();
            WebTransfers.Add(task, operation);
            return operation;
        }

        async Task Run()
        {
            try
            {
                using var msg = new HttpRequestMessage(new HttpMethod(method), url);
                if (uploadBody != null)
                {
                    msg.Content = new ByteArrayContent(uploadBody);
                    msg.Content.Headers.TryAddWithoutValidation("Content-Type", uploadContentType ?? "application/octet-stream");
                }
                using HttpResponseMessage resp = await WebTransfers.Client.SendAsync(msg).ConfigureAwait(false);
                byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                responseCode = (long)resp.StatusCode;
                if (downloadHandler != null)
                {
                    downloadHandler.body = body;
                }
                if (responseCode >= 400)
                {
                    error = "HTTP/1.1 " + responseCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Transfers in flight; the frame loop completes each finished one's operation on the main thread.</summary>
    internal static class WebTransfers
    {
        internal static readonly HttpClient Client = new HttpClient(new HttpClientHandler { UseCookies = false, MaxConnectionsPerServer = 1 });
        static readonly List<(Task task, AsyncOperation op)> pending = new List<(Task, AsyncOperation)>();

        static WebTransfers()
        {
            Engine.Ticked += Poll;
            Engine.Resetting += () => { lock (pending) { pending.Clear(); } };
        }

        internal static void Add(Task task, AsyncOperation op)
        {
            lock (pending)
            {
                pending.Add((task, op));
            }
        }

        static void Poll()
        {
            List<AsyncOperation> done = new List<AsyncOperation>();
            lock (pending)
            {
                pending.RemoveAll(p =>
                {
                    if (!p.task.IsCompleted)
                    {
                        return false;
                    }
                    done.Add(p.op);
                    return true;
                });
            }
            foreach (AsyncOperation op in done)
            {
                op.Complete();
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>Form fields for a POST: urlencoded, or multipart/form-data once binary data is added.</summary>
    public class WWWForm
    {
        readonly List<(string name, byte[] value, string fileName, string mime)> fields = new List<(string, byte[], string, string)>();
        bool multipart;
        readonly string boundary = "standin" + Guid.NewGuid().ToString("N");

        public void AddField(string fieldName, string value) =>
            fields.Add((fieldName, Encoding.UTF8.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""));

        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());

        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
        {
            multipart = true;
            fields.Add((fieldName, contents ?? Array.Empty<byte>(), fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));
        }

        public Dictionary<string, string> headers => new Dictionary<string, string>
        {
            ["Content-Type"] = multipart ? "multipart/form-data; boundary=" + boundary : "application/x-www-form-urlencoded"
        };

        public byte[] data
        {
            get
            {
                var ms = new MemoryStream();
                if (!multipart)
                {
                    var sb = new StringBuilder();
                    foreach (var f in fields)
                    {
                        if (sb.Length > 0)
                        {
                            sb.Append('&');
                        }
                        sb.Append(WWW.EscapeURL(f.name)).Append('=').Append(WWW.EscapeURL(Encoding.UTF8.GetString(f.value)));
                    }
                    return Encoding.UTF8.GetBytes(sb.ToString());
                }
                void Write(string s)
                {
                    byte[] b = Encoding.UTF8.GetBytes(s);
                    ms.Write(b, 0, b.Length);
                }
                foreach (var f in fields)
                {
                    Write("--" + boundary + "\r\n");
                    Write("Content-Type: " + f.mime + "\r\n");
                    Write("Content-disposition: form-data; name=\"" + f.name + "\"" + (f.fileName != null ? "; filename=\"" + f.fileName + "\"" : "") + "\r\n\r\n");
                    ms.Write(f.value, 0, f.value.Length);
                    Write("\r\n");
                }
                Write("--" + boundary + "--\r\n");
                return ms.ToArray();
            }
        }
    }

    /// <summary>
    /// The old download object: GETs an http(s) URL or reads a file:// URL on the thread pool; a coroutine that yields it
    /// waits until isDone. An HTTP status of 400 or more is an error.
    /// </summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        volatile bool done;
        byte[] body = Array.Empty<byte>();
        string err;

        /// <summary>Reads a local file (file://) or downloads in the background, as the engine does; until isDone the data is empty.</summary>
        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        public string url { get; }
        public bool isDone => done;
        public string error => done ? err : null;
        public byte[] bytes => done ? body : Array.Empty<byte>();
        public string text => Encoding.UTF8.GetString(bytes);
        public override bool keepWaiting => !done;

        /// <summary>A new texture of the downloaded image (a blank 8x8 one when the bytes are not an image).</summary>
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(8, 8);
                t.LoadImage(bytes);
                return t;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex) => tex.LoadImage(bytes);

        async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    body = await File.ReadAllBytesAsync(url.Substring("file://".Length)).ConfigureAwait(false);
                }
                else
                {
                    using HttpResponseMessage resp = await WebTransfers.Client.GetAsync(url).ConfigureAwait(false);
                    body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if ((int)resp.StatusCode >= 400)
                    {
                        err = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                err = e is FileNotFoundException || e is DirectoryNotFoundException ? "Couldn't open file " + url : "Cannot connect to destination host";
            }
            done = true;
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);

        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);

        public void Dispose()
        {
        }
    }
}
