// STAND-IN for the game's web servers: the update download server (http://cdn.gamestudio.example/uhog/...,
// read by DownloadFile, UpdateServer and WWW) and the services the game posts to (the GoogleForms feedback
// form, InfluenceMedia postbacks). A loopback HTTP server that the game reaches through the standard proxy
// variables (http_proxy=http://127.0.0.1:PORT, and https_proxy for https URLs), so its URLs stay as written.
//   usage: DownloadServer <port (0 = any free)> <folder> <log file> [<CA certificate file>]
// - GET/HEAD of a file in <folder>, or of a path under one of its top folders, is the download server: the
//   host is dropped and the path taken relative to <folder> (http://cdn.gamestudio.example/uhog/update_1.zip
//   -> <folder>/uhog/update_1.zip, query ignored); the answer has the file's Content-Length, 404 when missing.
// - every other request (form posts, postbacks) is appended to <log file> (method, URL, body) and answered 200.
// - https through the proxy (CONNECT) is answered over TLS with a certificate for the asked host, signed by a CA
//   made at start and written as PEM to <CA certificate file> (default <log file>.ca.pem); a .NET client on
//   Linux trusts it when SSL_CERT_FILE names that file.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public class DownloadServer : IDisposable
{
    public int Port { get; private set; }
    private readonly string _folder, _logFile;
    private readonly TcpListener _listener;
    private readonly X509Certificate2 _ca;
    private readonly ConcurrentDictionary<string, X509Certificate2> _hostCerts = new ConcurrentDictionary<string, X509Certificate2>();
    private static readonly object _logLock = new object();

    public static int Main(string[] args)
    {
        if (args.Length < 3)
        {
            Console.Error.WriteLine("usage: DownloadServer <port> <folder> <log file> [<CA certificate file>]");
            return 1;
        }
        var server = new DownloadServer(int.Parse(args[0]), args[1], args[2], args.Length > 3 ? args[3] : args[2] + ".ca.pem");
        Console.WriteLine("DownloadServer listening on 127.0.0.1:" + server.Port + ", serving " + server._folder);
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }

    public DownloadServer(int a_port, string a_folder, string a_logFile, string a_caFile)
    {
        _folder = Path.GetFullPath(a_folder).TrimEnd('/') + "/";
        _logFile = Path.GetFullPath(a_logFile);
        _ca = makeCertificate("DownloadServer stand-in CA", null);
        File.WriteAllText(a_caFile, _ca.ExportCertificatePem());
        _listener = new TcpListener(IPAddress.Loopback, a_port);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        Task.Run(acceptLoop);
    }

    public void Dispose()
    {
        _listener.Stop();
    }

    private async Task acceptLoop()
    {
        while (true)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; }
            _ = Task.Run(() => handle(client));
        }
    }

    private void handle(TcpClient a_client)
    {
        using (a_client)
        {
            try
            {
                Stream stream = a_client.GetStream();
                string scheme = "http";
                Request request = readRequest(stream);
                if (request != null && request.Method == "CONNECT")
                {
                    string host = request.Target.Split(':')[0];
                    write(stream, "HTTP/1.1 200 Connection Established\r\n\r\n");
                    var tls = new SslStream(stream);
                    tls.AuthenticateAsServer(_hostCerts.GetOrAdd(host, h => makeCertificate(h, _ca)));
                    stream = tls;
                    scheme = "https";
                    request = readRequest(stream);
                }
                if (request != null)
                {
                    answer(stream, request, scheme);
                }
                stream.Flush();
            }
            catch (Exception e)
            {
                Console.WriteLine("DownloadServer: " + e.Message);
            }
        }
    }

    private void answer(Stream a_stream, Request a_request, string a_scheme)
    {
        string url = a_request.Target.StartsWith("http://") || a_request.Target.StartsWith("https://")
            ? a_request.Target : a_scheme + "://" + a_request.Header("Host") + a_request.Target;
        string path = Uri.UnescapeDataString(new Uri(url).AbsolutePath).TrimStart('/');
        string file = Path.GetFullPath(_folder + path);
        bool inFolder = file.StartsWith(_folder) && path.Length > 0;
        bool isDownload = (a_request.Method == "GET" || a_request.Method == "HEAD") && inFolder
            && (File.Exists(file) || Directory.Exists(_folder + path.Split('/')[0]));

        if (!isDownload)
        {
            lock (_logLock)
            {
                File.AppendAllText(_logFile, a_request.Method + " " + url + "\n" + Encoding.UTF8.GetString(a_request.Body) + "\n\n");
            }
            Console.WriteLine("DownloadServer: recorded " + a_request.Method + " " + url);
            respond(a_stream, "200 OK", Encoding.UTF8.GetBytes("OK"), a_request.Method != "HEAD");
            return;
        }

        if (!File.Exists(file))
        {
            Console.WriteLine("DownloadServer: " + a_request.Method + " " + url + " -> 404");
            respond(a_stream, "404 Not Found", new byte[0], true);
            return;
        }
        long length = new FileInfo(file).Length;
        Console.WriteLine("DownloadServer: " + a_request.Method + " " + url + " -> 200, " + length + " bytes");
        write(a_stream, "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + length + "\r\nConnection: close\r\n\r\n");
        if (a_request.Method == "GET")
        {
            using (FileStream input = File.OpenRead(file))
            {
                input.CopyTo(a_stream);
            }
        }
    }

    private static void respond(Stream a_stream, string a_status, byte[] a_body, bool a_sendBody)
    {
        write(a_stream, "HTTP/1.1 " + a_status + "\r\nContent-Type: text/plain\r\nContent-Length: " + a_body.Length + "\r\nConnection: close\r\n\r\n");
        if (a_sendBody)
        {
            a_stream.Write(a_body, 0, a_body.Length);
        }
    }

    private static void write(Stream a_stream, string a_text)
    {
        byte[] bytes = Encoding.ASCII.GetBytes(a_text);
        a_stream.Write(bytes, 0, bytes.Length);
    }

    private class Request
    {
        public string Method, Target;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
        public string Header(string a_name) { string v; return Headers.TryGetValue(a_name, out v) ? v : ""; }
    }

    // Request line, headers, then a body by Content-Length or chunked; null when the connection closed first.
    private static Request readRequest(Stream a_stream)
    {
        string line = readLine(a_stream);
        if (string.IsNullOrEmpty(line))
        {
            return null;
        }
        string[] parts = line.Split(' ');
        var request = new Request { Method = parts[0].ToUpperInvariant(), Target = parts.Length > 1 ? parts[1] : "/" };
        while (!string.IsNullOrEmpty(line = readLine(a_stream)))
        {
            int colon = line.IndexOf(':');
            if (colon > 0)
            {
                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
        }
        if (request.Method == "CONNECT")
        {
            return request;
        }
        var body = new MemoryStream();
        if (request.Header("Transfer-Encoding").ToLowerInvariant().Contains("chunked"))
        {
            int size;
            while ((size = Convert.ToInt32(readLine(a_stream).Split(';')[0].Trim(), 16)) > 0)
            {
                copy(a_stream, body, size);
                readLine(a_stream);
            }
            while (!string.IsNullOrEmpty(readLine(a_stream))) { }
        }
        else if (request.Header("Content-Length") != "")
        {
            copy(a_stream, body, int.Parse(request.Header("Content-Length")));
        }
        request.Body = body.ToArray();
        return request;
    }

    private static void copy(Stream a_from, Stream a_to, int a_count)
    {
        byte[] buffer = new byte[8192];
        while (a_count > 0)
        {
            int read = a_from.Read(buffer, 0, Math.Min(buffer.Length, a_count));
            if (read <= 0)
            {
                throw new EndOfStreamException();
            }
            a_to.Write(buffer, 0, read);
            a_count -= read;
        }
    }

    private static string readLine(Stream a_stream)
    {
        var bytes = new List<byte>();
        int b;
        while ((b = a_stream.ReadByte()) >= 0 && b != '\n')
        {
            bytes.Add((byte)b);
        }
        if (b < 0 && bytes.Count == 0)
        {
            return null;
        }
        return Encoding.ASCII.GetString(bytes.ToArray()).TrimEnd('\r');
    }

    // A self-signed CA when a_issuer is null, else a server certificate for host a_name signed by it.
    private static X509Certificate2 makeCertificate(string a_name, X509Certificate2 a_issuer)
    {
        using (RSA key = RSA.Create(2048))
        {
            var request = new CertificateRequest("CN=" + a_name, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            DateTimeOffset from = DateTimeOffset.UtcNow.AddDays(-1), to = DateTimeOffset.UtcNow.AddDays(a_issuer == null ? 365 : 300);
            X509Certificate2 certificate;
            if (a_issuer == null)
            {
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
                request.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
                certificate = request.CreateSelfSigned(from, to);
            }
            else
            {
                var names = new SubjectAlternativeNameBuilder();
                names.AddDnsName(a_name);
                request.CertificateExtensions.Add(names.Build());
                request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
                request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
                byte[] serial = new byte[8];
                RandomNumberGenerator.Fill(serial);
                certificate = request.Create(a_issuer, from, to, serial).CopyWithPrivateKey(key);
            }
            return X509CertificateLoader.LoadPkcs12(certificate.Export(X509ContentType.Pfx), null);
        }
    }
}
