// Stand-in for Unity's web access (UnityEngine.WWW, WWWForm, UnityEngine.Networking.UnityWebRequest,
// DownloadHandler): "file://" URLs and plain paths are read from disk at once; http(s) goes through one static
// .NET HttpClient (which honours the http_proxy variable) on a worker task, so isDone turns true later
// (a coroutine may `yield return www`; a busy-wait on isDone also ends). WWW is a thin shell over UnityWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] _data = Array.Empty<byte>();
        public byte[] data => _data;
        public string text => Resources.DecodeText(_data);
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        public override bool isDone => webRequest.isDone;
        public override float progress => webRequest.downloadProgress;
    }

    /// <summary>One request: GET, HEAD or POST (body sent as a url-encoded form, as WWW posts it).</summary>
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient Client = new HttpClient(Handler()) { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>Trusts, besides the system's roots, the certificates of the file that SSL_CERT_FILE names
        /// (the download server stand-in's CA), as read here: .NET on Linux reads that variable only at process
        /// start, so a test that starts the stand-in in-process could not trust it otherwise.</summary>
        static HttpMessageHandler Handler()
        {
            var handler = new SocketsHttpHandler();
            string file = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return handler;
            var roots = new X509Certificate2Collection();
            roots.ImportFromPemFile(file);
            handler.SslOptions.RemoteCertificateValidationCallback = (sender, cert, chain, errors) =>
            {
                if (errors != SslPolicyErrors.RemoteCertificateChainErrors) return errors == SslPolicyErrors.None;
                using var custom = new X509Chain();
                custom.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
                custom.ChainPolicy.CustomTrustStore.AddRange(roots);
                custom.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                return custom.Build(new X509Certificate2(cert));
            };
            return handler;
        }
        volatile bool _done;
        readonly byte[] _body;
        long _length = -1, _received;

        public UnityWebRequest(string url, string method, byte[] body = null) { this.url = url; this.method = method; _body = body; }

        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => _done;
        /// <summary>Null on success; "HTTP/1.1 404 Not Found" and the like, or a connection failure.</summary>
        public string error { get; private set; }
        public float downloadProgress => _done ? 1f : _length > 0 ? (float)Interlocked.Read(ref _received) / _length : 0f;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            int at = url.IndexOf("://", StringComparison.Ordinal);
            string scheme = at > 0 ? url.Substring(0, at).ToLowerInvariant() : "";
            if (scheme == "http" || scheme == "https") Task.Run(SendHttp);
            else ReadFile(scheme == "file" ? url.Substring(7) : url);
            return new UnityWebRequestAsyncOperation { webRequest = this };
        }

        void ReadFile(string path)
        {
            try
            {
                path = Uri.UnescapeDataString(path);
                if (!File.Exists(path)) error = "Cannot connect to destination host";
                else if (method != "HEAD") downloadHandler._data = File.ReadAllBytes(path);
            }
            catch (Exception e) { error = e.Message; }
            _done = true;
        }

        async Task SendHttp()
        {
            try
            {
                using var req = new HttpRequestMessage(new HttpMethod(method), url);
                if (_body != null)
                {
                    req.Content = new ByteArrayContent(_body);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                using var resp = await Client.SendAsync(req, HttpCompletionOption.ResponseHeadersRead);
                _length = resp.Content.Headers.ContentLength ?? -1;
                using var ms = new MemoryStream();
                using (var s = await resp.Content.ReadAsStreamAsync())
                {
                    var buf = new byte[81920];
                    for (int n; (n = await s.ReadAsync(buf, 0, buf.Length)) > 0;) { ms.Write(buf, 0, n); Interlocked.Add(ref _received, n); }
                }
                downloadHandler._data = ms.ToArray();
                if ((int)resp.StatusCode >= 400) error = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e is HttpRequestException { InnerException: SocketException { SocketErrorCode: SocketError.HostNotFound } } ? "Cannot resolve destination host"
                    : e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host";
            }
            _done = true;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    /// <summary>Form fields sent url-encoded, as Unity's WWWForm does when it has no binary data.</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", _fields.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
    }

    /// <summary>The old one-call web request: starts at construction; GET, or POST when post data is given.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest _req;
        Texture2D _texture;

        public WWW(string url) { _req = new UnityWebRequest(url, "GET"); _req.SendWebRequest(); }
        public WWW(string url, byte[] postData) { _req = new UnityWebRequest(url, "POST", postData); _req.SendWebRequest(); }

        public override bool keepWaiting => !_req.isDone;
        public string url => _req.url;
        public bool isDone => _req.isDone;
        public float progress => _req.downloadProgress;
        /// <summary>Null when the request succeeded; for HTTP failures "404 Not Found" and the like.</summary>
        public string error => !_req.isDone ? null : _req.error == null ? null : _req.error.StartsWith("HTTP/1.1 ") ? _req.error.Substring(9) : _req.error;
        public byte[] bytes => _req.isDone ? _req.downloadHandler.data : Array.Empty<byte>();
        public string text => _req.isDone ? _req.downloadHandler.text : "";

        /// <summary>The downloaded image as a texture (an 8x8 one when the data is no PNG/JPEG, as Unity gives).</summary>
        public Texture2D textureNonReadable
        {
            get
            {
                if (_texture != null || !_req.isDone) return _texture;
                _texture = new Texture2D(8, 8) { name = Path.GetFileNameWithoutExtension(_req.url) };
                _texture.LoadImage(bytes);
                return _texture;
            }
        }

        public AudioClip GetAudioClip(bool threeD, bool stream, AudioType audioType) => AudioClip.FromFile(Path.GetFileNameWithoutExtension(_req.url), bytes);

        public void Dispose() => _req.Dispose();
    }
}
