// Plain stand-in for a device's web server: a small HTTP/1.1 server (optionally TLS) with digest authentication.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Devices
{
    public class HttpRequest
    {
        public string Method, Uri, Path, Query;
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];
        public string Text { get { return Encoding.UTF8.GetString(Body); } }

        public string Arg(string name)
        {
            foreach (string pair in (Query ?? "").Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0 && pair.Substring(0, eq) == name) return System.Uri.UnescapeDataString(pair.Substring(eq + 1));
            }
            return null;
        }

        public string Header(string name)
        {
            string value;
            return Headers.TryGetValue(name, out value) ? value : null;
        }
    }

    public class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "application/xml";
        public byte[] Body = new byte[0];
        public string Challenge;
        /// <summary>Writes a long-lived body after the head, which then has no length: the connection closes at its end.</summary>
        public Action<Stream> Writer;

        public static HttpResponse Of(int status, string contentType, string text)
        {
            return new HttpResponse { Status = status, ContentType = contentType, Body = Encoding.UTF8.GetBytes(text) };
        }
    }

    /// <summary>Listens on one address and port; one request per connection.</summary>
    public class HttpServer
    {
        readonly TcpListener m_listener;
        readonly X509Certificate2 m_cert;
        readonly Func<HttpRequest, HttpResponse> m_handler;

        public HttpServer(IPAddress ip, int port, X509Certificate2 cert, Func<HttpRequest, HttpResponse> handler)
        {
            m_listener = new TcpListener(ip, port);
            m_cert = cert;
            m_handler = handler;
        }

        public int Port { get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; } }

        public void Start()
        {
            m_listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = m_listener.AcceptTcpClient();
                        ThreadPool.QueueUserWorkItem(_ => Serve(client));
                    }
                }
                catch (Exception) { }   // stopped
            }) { IsBackground = true }.Start();
        }

        public void Stop() { m_listener.Stop(); }

        void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    client.ReceiveTimeout = 10000;
                    Stream stream = client.GetStream();
                    if (m_cert != null)
                    {
                        SslStream ssl = new SslStream(stream);
                        ssl.AuthenticateAsServer(m_cert, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                        stream = ssl;
                    }
                    HttpRequest request = Read(stream);
                    if (request == null) return;
                    HttpResponse response;
                    try { response = m_handler(request); }
                    catch (Exception e) { response = HttpResponse.Of(500, "text/plain", e.Message); }
                    Write(stream, response);
                }
            }
            catch (Exception) { }   // the peer went away
        }

        static string ReadLine(Stream stream)
        {
            StringBuilder line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                if (b != '\r') line.Append((char)b);
            return b < 0 && line.Length == 0 ? null : line.ToString();
        }

        static void ReadExactly(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0) throw new EndOfStreamException();
                offset += n; count -= n;
            }
        }

        static HttpRequest Read(Stream stream)
        {
            string first = ReadLine(stream);
            if (string.IsNullOrEmpty(first)) return null;
            string[] parts = first.Split(' ');
            HttpRequest request = new HttpRequest { Method = parts[0], Uri = parts[1] };
            int q = request.Uri.IndexOf('?');
            request.Path = q < 0 ? request.Uri : request.Uri.Substring(0, q);
            request.Query = q < 0 ? "" : request.Uri.Substring(q + 1);
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if ("100-continue".Equals(request.Header("Expect"), StringComparison.OrdinalIgnoreCase))
            {
                byte[] go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(go, 0, go.Length);
                stream.Flush();
            }
            if ("chunked".Equals(request.Header("Transfer-Encoding"), StringComparison.OrdinalIgnoreCase))
            {
                MemoryStream body = new MemoryStream();
                int size;
                while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0].Trim(), 16)) > 0)
                {
                    byte[] chunk = new byte[size];
                    ReadExactly(stream, chunk, 0, size);
                    body.Write(chunk, 0, size);
                    ReadLine(stream);
                }
                while (!string.IsNullOrEmpty(ReadLine(stream))) { }
                request.Body = body.ToArray();
            }
            else if (request.Header("Content-Length") != null)
            {
                request.Body = new byte[int.Parse(request.Header("Content-Length"))];
                ReadExactly(stream, request.Body, 0, request.Body.Length);
            }
            return request;
        }

        static void Write(Stream stream, HttpResponse response)
        {
            StringBuilder head = new StringBuilder();
            head.Append("HTTP/1.1 ").Append(response.Status).Append(' ').Append(Reason(response.Status)).Append("\r\n");
            head.Append("Content-Type: ").Append(response.ContentType).Append("; charset=UTF-8\r\n");
            if (response.Writer == null) head.Append("Content-Length: ").Append(response.Body.Length).Append("\r\n");
            if (response.Challenge != null) head.Append("WWW-Authenticate: ").Append(response.Challenge).Append("\r\n");
            head.Append("Connection: close\r\n\r\n");
            byte[] bytes = Encoding.ASCII.GetBytes(head.ToString());
            stream.Write(bytes, 0, bytes.Length);
            stream.Write(response.Body, 0, response.Body.Length);
            stream.Flush();
            if (response.Writer != null) response.Writer(stream);
        }

        /// <summary>
        /// Any status not listed here, including the 500 that Serve sends when the handler throws,
        /// goes out with the reason phrase Error, whereas HTTP's standard phrase for 500 is
        /// Internal Server Error.
        /// </summary>
        static string Reason(int status)
        {
            switch (status)
            {
                case 200: return "OK";
                case 400: return "Bad Request";
                case 401: return "Unauthorized";
                case 403: return "Forbidden";
                case 404: return "Not Found";
                default: return "Error";
            }
        }
    }

    /// <summary>HTTP digest authentication (RFC 2617, MD5, qop auth) against one account.</summary>
    public static class Digest
    {
        public static string Challenge(string realm)
        {
            return "Digest realm=\"" + realm + "\", qop=\"auth\", nonce=\"" + Guid.NewGuid().ToString("N") + "\", algorithm=MD5";
        }

        public static bool Check(HttpRequest request, string realm, string user, string password)
        {
            string header = request.Header("Authorization");
            if (header == null || !header.StartsWith("Digest ", StringComparison.OrdinalIgnoreCase)) return false;
            Dictionary<string, string> p = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string item in SplitParams(header.Substring(7)))
            {
                int eq = item.IndexOf('=');
                if (eq > 0) p[item.Substring(0, eq).Trim()] = item.Substring(eq + 1).Trim().Trim('"');
            }
            string name, uri, nonce, response;
            if (!p.TryGetValue("username", out name) || name != user || !p.TryGetValue("uri", out uri)
                || !p.TryGetValue("nonce", out nonce) || !p.TryGetValue("response", out response)) return false;
            string ha1 = Md5(user + ":" + realm + ":" + password);
            string ha2 = Md5(request.Method + ":" + uri);
            string qop;
            string expected = p.TryGetValue("qop", out qop)
                ? Md5(ha1 + ":" + nonce + ":" + p["nc"] + ":" + p["cnonce"] + ":" + qop + ":" + ha2)
                : Md5(ha1 + ":" + nonce + ":" + ha2);
            return expected.Equals(response, StringComparison.OrdinalIgnoreCase);
        }

        static IEnumerable<string> SplitParams(string s)
        {
            bool quoted = false;
            int start = 0;
            for (int i = 0; i <= s.Length; i++)
            {
                if (i == s.Length || (s[i] == ',' && !quoted))
                {
                    yield return s.Substring(start, i - start);
                    start = i + 1;
                }
                else if (s[i] == '"') quoted = !quoted;
            }
        }

        static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", "").ToLowerInvariant();
        }
    }
}
