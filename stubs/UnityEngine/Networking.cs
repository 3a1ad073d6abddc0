// Stand-in for the Unity engine (part: UnityEngine.Networking and WWWForm): UnityWebRequest over HttpClient.
// http(s) runs on a background task, one at a time a server in the order sent, and sets isDone when it ends (downloadProgress follows the body as it comes in);
// file:// completes inside SendWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        private readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        /// <summary>application/x-www-form-urlencoded body.</summary>
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(Uri.EscapeDataString(f.Key)).Append('=').Append(Uri.EscapeDataString(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        private volatile byte[] m_data;

        internal void SetData(byte[] data) { m_data = data; }
        public byte[] data { get { return m_data; } }

        public string text
        {
            get
            {
                byte[] d = m_data;
                if (d == null) return "";
                int skip = d.Length >= 3 && d[0] == 0xEF && d[1] == 0xBB && d[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(d, skip, d.Length - skip);
            }
        }

        public void Dispose() { }
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        private Texture2D m_texture;
        internal string m_name = "";

        /// <summary>Decoded from the body (PNG or JPEG); null when it is not an image.</summary>
        public Texture2D texture
        {
            get
            {
                if (m_texture == null && data != null)
                {
                    var tex = new Texture2D(2, 2) { name = m_name };
                    if (tex.Decode(data)) m_texture = tex;
                }
                return m_texture;
            }
        }

        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (www.downloadHandler is DownloadHandlerTexture h) return h.texture;
            // Unity's GetContent throws InvalidOperationException when the request's handler is
            // not a DownloadHandlerTexture, but this stub decodes whatever bytes the other handler
            // holds, or returns null if there are none.
            return new DownloadHandlerTexture { m_name = www.FileName }.WithData(www.downloadHandler?.data).texture;
        }

        private DownloadHandlerTexture WithData(byte[] d)
        {
            SetData(d);
            return this;
        }
    }

    public sealed class DownloadHandlerAudioClip : DownloadHandler
    {
        private AudioClip m_clip;
        internal string m_name = "";

        /// <summary>WAV (PCM) data becomes a clip of length samples / frequency; other data is not decoded (null).</summary>
        public static AudioClip GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerAudioClip h))
                throw new InvalidOperationException("Attempting to retrieve content from a request with the wrong download handler type");
            if (h.m_clip == null) h.m_clip = AudioClip.FromWav(h.m_name, h.data);
            return h.m_clip;
        }
    }

    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            // The audioType argument is ignored in this stub, whereas Unity uses it to choose the
            // decoder.
            var req = new UnityWebRequest(uri, "GET");
            req.downloadHandler = new DownloadHandlerAudioClip { m_name = req.FileName };
            return req;
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            var req = new UnityWebRequest(uri, "GET");
            req.downloadHandler = new DownloadHandlerTexture { m_name = req.FileName };
            return req;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal override bool Done { get { return webRequest.isDone; } }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
        // The last request sent to each server: the next one leaves when it has ended, so requests reach a server in the order the game made them.
        private static readonly Dictionary<string, Task> s_lastByServer = new Dictionary<string, Task>();
        private readonly Dictionary<string, string> m_headers = new Dictionary<string, string>();
        private byte[] m_body;
        private volatile bool m_done;
        private volatile string m_error;
        private volatile int m_result;
        private long m_received;
        private long m_expected = -1;
        private UnityWebRequestAsyncOperation m_operation;

        internal UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Seconds; 0 means no timeout.</summary>
        public int timeout { get; set; }
        public bool isDone { get { return m_done; } }
        public string error { get { return m_error; } }
        public Result result { get { return (Result)m_result; } }
        public bool isNetworkError { get { return result == Result.ConnectionError; } }
        public bool isHttpError { get { return result == Result.ProtocolError; } }

        /// <summary>Body bytes received / Content-Length while the download runs (0 when the length is unknown).</summary>
        public float downloadProgress
        {
            get
            {
                long expected = Interlocked.Read(ref m_expected);
                return m_done ? 1f : expected > 0 ? Math.Min(1f, (float)Interlocked.Read(ref m_received) / expected) : 0f;
            }
        }

        internal string FileName
        {
            get
            {
                string u = url ?? "";
                int q = u.IndexOfAny(new[] { '?', '#' });
                if (q >= 0) u = u.Substring(0, q);
                return u.Substring(u.LastIndexOf('/') + 1);
            }
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() }; }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            var req = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandler(), m_body = formData.data };
            req.m_headers["Content-Type"] = "application/x-www-form-urlencoded";
            return req;
        }

        public void SetRequestHeader(string name, string value) { m_headers[name] = value; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_operation != null) return m_operation;
            m_operation = new UnityWebRequestAsyncOperation { webRequest = this };
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) SendFile();
            else
            {
                string server = Uri.TryCreate(url, UriKind.Absolute, out Uri uri) ? uri.Authority : "";
                lock (s_lastByServer)
                {
                    Task before = s_lastByServer.TryGetValue(server, out Task last) ? last : Task.CompletedTask;
                    s_lastByServer[server] = Task.Run(async () =>
                    {
                        await before;
                        await SendHttp();
                    });
                }
            }
            return m_operation;
        }

        private void SendFile()
        {
            string path;
            try
            {
                path = new Uri(url).LocalPath;
            }
            catch (UriFormatException)
            {
                path = url.Substring(7);
            }
            try
            {
                downloadHandler?.SetData(File.ReadAllBytes(path));
                Finish(Result.Success, null);
            }
            catch (Exception)
            {
                Finish(Result.ConnectionError, "Cannot connect to destination host");
            }
        }

        private async Task SendHttp()
        {
            try
            {
                using (var msg = new HttpRequestMessage(new HttpMethod(method), url))
                using (var cts = timeout > 0 ? new CancellationTokenSource(TimeSpan.FromSeconds(timeout)) : new CancellationTokenSource())
                {
                    if (m_body != null) msg.Content = new ByteArrayContent(m_body);
                    foreach (KeyValuePair<string, string> h in m_headers)
                    {
                        if (h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            if (msg.Content == null) msg.Content = new ByteArrayContent(new byte[0]);
                            msg.Content.Headers.Remove(h.Key);
                            msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        else
                        {
                            msg.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                    }
                    using (HttpResponseMessage resp = await s_client.SendAsync(msg, HttpCompletionOption.ResponseHeadersRead, cts.Token))
                    {
                        Interlocked.Exchange(ref m_expected, resp.Content.Headers.ContentLength ?? -1);
                        downloadHandler?.SetData(await ReadBody(resp, cts.Token));
                        if (resp.IsSuccessStatusCode) Finish(Result.Success, null);
                        else Finish(Result.ProtocolError, "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase);
                    }
                }
            }
            catch (OperationCanceledException)
            {
                Finish(Result.ConnectionError, "Request timeout");
            }
            catch (Exception e)
            {
                Finish(Result.ConnectionError, e is HttpRequestException ? "Cannot connect to destination host" : e.Message);
            }
        }

        private async Task<byte[]> ReadBody(HttpResponseMessage resp, CancellationToken token)
        {
            using (Stream body = await resp.Content.ReadAsStreamAsync(token))
            using (var ms = new MemoryStream())
            {
                var buffer = new byte[16384];
                int n;
                while ((n = await body.ReadAsync(buffer, 0, buffer.Length, token)) > 0)
                {
                    ms.Write(buffer, 0, n);
                    Interlocked.Add(ref m_received, n);
                }
                return ms.ToArray();
            }
        }

        private void Finish(Result r, string err)
        {
            m_error = err;
            m_result = (int)r;
            m_done = true;
        }

        /// <summary>
        /// Unity's Dispose releases the request and, by default, its download handler, but in this
        /// stub it does nothing, so the data stays readable afterwards.
        /// </summary>
        public void Dispose() { }
    }
}
