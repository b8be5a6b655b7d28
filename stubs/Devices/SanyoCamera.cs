// Stands in for a Sanyo MJPEG network camera's web pages (driver 017_SanyoUnitDriver): not the
// vendor's firmware, only the pages the driver's jobs ask for, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices SanyoCamera PORT: every page asks for HTTP Basic credentials (401 otherwise).
    /// cgi-bin/lang.cgi opens a session and sets it in the NOBSESS cookie; cgi-bin/cam_set.cgi lists
    /// the MAC address as six fields mac1..mac6 for an open session, and the login page otherwise;
    /// liveimg.cgi gives one JPEG snapshot for an open session (403 otherwise).
    /// </summary>
    public sealed class SanyoCamera : IDevice
    {
        private readonly object m_lock = new object();
        private readonly HashSet<string> m_sessions = new HashSet<string>();
        private readonly List<string> m_requests = new List<string>();
        private TcpListener m_listener;
        private int m_snapshots;

        public string UserName { get; set; } = "admin";
        public string Password { get; set; } = "admin";
        public string MacAddress { get; set; } = "02:00:5A:17:00:61";

        /// <summary>A small baseline JPEG (4:2:0, 32x16) sent for every snapshot.</summary>
        public byte[] Snapshot { get; set; } = BuildJpeg(32, 16, Enumerable.Range(0, 2000).Select(i => (byte)(i * 7 % 255)).ToArray());

        /// <summary>The port the camera listens on (the first one given, 0 for any free port).</summary>
        public int Port { get; private set; }

        /// <summary>
        /// Every request that passed the credentials check: its path and query and the session it
        /// carried, in order.
        /// </summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        /// <summary>Snapshots served so far.</summary>
        public int SnapshotsServed
        {
            get { lock (m_lock) { return m_snapshots; } }
        }

        /// <summary>Ends every open session, as the camera does when a session times out.</summary>
        public void ExpireSessions()
        {
            lock (m_lock)
            {
                // Sessions here end only when this method is called; a real camera ends them by
                // itself once a session times out.
                m_sessions.Clear();
            }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "SanyoCamera" }.Start();
        }

        public void Dispose()
        {
            m_listener?.Stop();
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = reader.ReadLine();
                    var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                        var colon = header.IndexOf(':');
                        if (colon > 0)
                        {
                            headers[header.Substring(0, colon).Trim()] = header.Substring(colon + 1).Trim();
                        }
                    }
                    if (requestLine == null)
                    {
                        return;
                    }
                    var reply = Answer(requestLine.Split(' ')[1], headers);
                    var head = new StringBuilder();
                    head.AppendFormat("HTTP/1.1 {0} {1}\r\n", reply.Status, reply.Status == 200 ? "OK" : reply.Status == 401 ? "Unauthorized" : reply.Status == 403 ? "Forbidden" : "Not Found");
                    head.AppendFormat("Content-Type: {0}\r\nContent-Length: {1}\r\nConnection: close\r\n", reply.ContentType, reply.Body.Length);
                    foreach (var extra in reply.Headers)
                    {
                        head.Append(extra).Append("\r\n");
                    }
                    head.Append("\r\n");
                    var headBytes = Encoding.ASCII.GetBytes(head.ToString());
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(reply.Body, 0, reply.Body.Length);
                    stream.Flush();
                }
                catch (IOException)
                {
                }
            }
        }

        private sealed class Reply
        {
            public int Status = 200;
            public string ContentType = "text/html";
            public byte[] Body = new byte[0];
            public List<string> Headers = new List<string>();
        }

        private Reply Answer(string target, Dictionary<string, string> headers)
        {
            var q = target.IndexOf('?');
            var path = (q < 0 ? target : target.Substring(0, q)).TrimStart('/');
            string session = null;
            string cookies;
            if (headers.TryGetValue("Cookie", out cookies))
            {
                session = cookies.Split(';').Select(c => c.Trim().Split(new[] { '=' }, 2))
                    .Where(kv => kv.Length == 2 && kv[0] == "NOBSESS").Select(kv => kv[1]).FirstOrDefault();
            }
            var reply = new Reply();
            if (!Authorized(headers))
            {
                reply.Status = 401;
                reply.Headers.Add("WWW-Authenticate: Basic realm=\"Sanyo\"");
                reply.Body = Encoding.ASCII.GetBytes("<html><body>401 Unauthorized</body></html>");
                return reply;
            }
            bool open;
            lock (m_lock)
            {
                m_requests.Add(target + " NOBSESS=" + (session ?? "(none)"));
                open = session != null && m_sessions.Contains(session);
            }
            switch (path)
            {
                case "cgi-bin/lang.cgi":
                    var id = Guid.NewGuid().ToString("N").Substring(0, 16);
                    lock (m_lock)
                    {
                        m_sessions.Add(id);
                    }
                    reply.Headers.Add("Set-Cookie: NOBSESS=" + id + "; path=/");
                    reply.Body = Encoding.ASCII.GetBytes("<html><body>Language: English</body></html>");
                    break;
                case "cgi-bin/cam_set.cgi":
                    var page = new StringBuilder("<html><body><form>\r\n");
                    if (open)
                    {
                        var groups = MacAddress.Split(':');
                        for (int i = 0; i < groups.Length; i++)
                        {
                            page.AppendFormat("<input type=\"hidden\" name=\"mac{0}\" value=\"{1}\">\r\n", i + 1, groups[i]);
                        }
                    }
                    else
                    {
                        page.Append("<input type=\"password\" name=\"pw\" value=\"\">\r\n");
                    }
                    page.Append("</form></body></html>\r\n");
                    reply.Body = Encoding.ASCII.GetBytes(page.ToString());
                    break;
                case "liveimg.cgi":
                    if (!open)
                    {
                        reply.Status = 403;
                        break;
                    }
                    lock (m_lock)
                    {
                        m_snapshots++;
                    }
                    reply.ContentType = "image/jpeg";
                    // Every snapshot sends the same Snapshot bytes, whereas a real camera sends a
                    // new image taken at the moment of the request; a caller can tell snapshots
                    // apart only by counting them through SnapshotsServed.
                    reply.Body = Snapshot;
                    break;
                default:
                    reply.Status = 404;
                    break;
            }
            return reply;
        }

        private bool Authorized(Dictionary<string, string> headers)
        {
            string authorization;
            if (!headers.TryGetValue("Authorization", out authorization) || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            try
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
                return pair == UserName + ":" + Password;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        /// <summary>
        /// A baseline JPEG with two quantization tables, a 4:2:0 frame header and the given scan.
        /// </summary>
        private static byte[] BuildJpeg(int width, int height, byte[] scan)
        {
            var jpeg = new List<byte> { 0xFF, 0xD8, 0xFF, 0xDB, 0, 132, 0x00 };
            jpeg.AddRange(Enumerable.Range(1, 64).Select(i => (byte)i));
            jpeg.Add(0x01);
            jpeg.AddRange(Enumerable.Range(1, 64).Select(i => (byte)(100 + i)));
            jpeg.AddRange(new byte[] { 0xFF, 0xC0, 0, 17, 8, (byte)(height >> 8), (byte)height, (byte)(width >> 8), (byte)width, 3, 1, 0x22, 0, 2, 0x11, 1, 3, 0x11, 1 });
            jpeg.AddRange(new byte[] { 0xFF, 0xDA, 0, 12, 3, 1, 0x00, 2, 0x11, 3, 0x11, 0, 0x3F, 0 });
            jpeg.AddRange(scan);
            jpeg.AddRange(new byte[] { 0xFF, 0xD9 });
            return jpeg.ToArray();
        }
    }
}
