// Stands in for a JVC network camera (driver 024_JVCUnitDriver): HTTP api/param (get and set of
// its parameter table), api/video (the push stream address), and the TCP event channel that sends
// input-pin and motion status lines. Not the vendor's firmware: only what the driver's jobs use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices JvcCamera HTTPPORT [EVENTPORT]: api/param and api/video on HTTPPORT (Basic
    /// authentication, admin/jvc), the event channel on EVENTPORT (32040, the port the driver fixes).
    /// Replies are one "name=value&amp;200 OK&lt;BR&gt;" line per parameter asked or set; an unknown
    /// name gives 451, a value the camera does not take 461. Setting peripheral.input_pin.pin(n).status
    /// or camera.detection.status over HTTP is this stand-in's own trigger: the change goes out on
    /// the event channel as the camera would send it.
    /// </summary>
    public sealed class JvcCamera : IDevice
    {
        public const int EventPort = 32040;

        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_params = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly List<string> m_log = new List<string>();
        private readonly List<TcpClient> m_eventClients = new List<TcpClient>();
        private HttpListener m_http;
        private TcpListener m_events;
        private volatile bool m_stopped;

        public JvcCamera()
        {
            UserName = "admin";
            Password = "jvc";
            m_params["system.model"] = "VN-V25U";
            m_params["system.status"] = "normal";
            m_params["system.mode"] = "pattern4";
            m_params["network.interface.mac"] = "00:80:88:12:34:56";
            m_params["network.interface.ip"] = "127.0.0.1";
            m_params["network.interface.subnetmask"] = "255.0.0.0";
            m_params["network.interface.dhcp.status"] = "off";
            m_params["network.gateway(ipv4)"] = "127.0.0.1";
            m_params["network.interface(1).status"] = "up";
            m_params["network.http(configuration).status"] = "normal";
            m_params["camera.identify"] = "off";
            m_params["camera.image.color"] = "50";
            m_params["camera.image.auto_exposure.reference"] = "0";
            m_params["camera.detection.status"] = "off";
            for (int n = 1; n <= 2; n++)
            {
                m_params["network.destination(" + n + ").status"] = "stop";
                m_params["network.destination(" + n + ").host"] = "0.0.0.0";
                m_params["network.destination(" + n + ").port"] = (49152 + n * 2).ToString();
                m_params["encode(" + n + ").framesize"] = "qvga";
                m_params["encode(" + n + ").framerate"] = "30";
                m_params["encode(" + n + ").bitrate"] = "1024000";
                m_params["encode(" + n + ").iframeinterval"] = "30";
                m_params["encode(" + n + ").quality"] = "10k";
                m_params["encode(" + n + ").cbr_mode"] = n == 1 ? "afs" : "cbr";
                m_params["peripheral.input_pin.pin(" + n + ").status"] = "break";
            }
            m_params["peripheral.output_pin.pin(1).status"] = "break";
            m_params["peripheral.output_pin.pin(1).duration"] = "5";
        }

        public string UserName { get; set; }
        public string Password { get; set; }
        public int HttpPort { get; private set; }

        /// <summary>Where each request is written (standard output unless set).</summary>
        public System.IO.TextWriter Log { get; set; } = Console.Out;

        /// <summary>The value the camera holds for a parameter name (null when it has none).</summary>
        public string this[string name]
        {
            get { lock (m_lock) { string v; return m_params.TryGetValue(name, out v) ? v : null; } }
            set { lock (m_lock) { m_params[name] = value; } }
        }

        /// <summary>Every api request's query, in order of arrival.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_log.ToArray(); } }
        }

        /// <summary>Number of event-channel connections open now.</summary>
        public int EventConnections
        {
            get { lock (m_lock) { return m_eventClients.Count(c => c.Connected); } }
        }

        public void Start(IPAddress address, int[] ports)
        {
            HttpPort = ports.Length > 0 ? ports[0] : 80;
            this["network.http.port"] = HttpPort.ToString();
            m_http = new HttpListener();
            m_http.Prefixes.Add(string.Format("http://{0}:{1}/", address, HttpPort));
            m_http.Start();
            new Thread(ServeHttp) { IsBackground = true, Name = "JvcCamera http" }.Start();

            m_events = new TcpListener(address, ports.Length > 1 ? ports[1] : EventPort);
            m_events.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            m_events.Start();
            new Thread(ServeEvents) { IsBackground = true, Name = "JvcCamera events" }.Start();
        }

        /// <summary>An input pin goes closed ("make") or open ("break"); the line goes to every event connection.</summary>
        public void SetInputPin(int pin, bool closed)
        {
            string name = "peripheral.input_pin.pin(" + pin + ").status";
            this[name] = closed ? "make" : "break";
            SendEvent(name + "=" + this[name]);
        }

        /// <summary>Motion starts ("on") or ends ("off") on video input 1.</summary>
        public void SetMotion(bool on)
        {
            this["camera.detection.status"] = on ? "on" : "off";
            SendEvent("video.input(1).detection(motion).status=" + (on ? "on" : "off"));
        }

        private void SendEvent(string line)
        {
            var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
            lock (m_lock)
            {
                foreach (var client in m_eventClients.ToArray())
                {
                    try { client.GetStream().Write(bytes, 0, bytes.Length); }
                    catch (Exception) { m_eventClients.Remove(client); client.Close(); }
                }
            }
        }

        private void ServeEvents()
        {
            while (!m_stopped)
            {
                TcpClient client;
                try { client = m_events.AcceptTcpClient(); }
                catch (Exception) { return; }
                // A new connection first gets the state of each input pin, as the camera does.
                var hello = new StringBuilder();
                lock (m_lock)
                {
                    m_eventClients.Add(client);
                    for (int n = 1; n <= 2; n++)
                    {
                        string name = "peripheral.input_pin.pin(" + n + ").status";
                        hello.Append(name).Append('=').Append(m_params[name]).Append("\r\n");
                    }
                }
                var bytes = Encoding.ASCII.GetBytes(hello.ToString());
                try { client.GetStream().Write(bytes, 0, bytes.Length); } catch (Exception) { }
                // The driver's CRLF keep-alives are read and dropped.
                new Thread(() =>
                {
                    var buffer = new byte[256];
                    try { while (client.GetStream().Read(buffer, 0, buffer.Length) > 0) { } }
                    catch (Exception) { }
                    lock (m_lock) { m_eventClients.Remove(client); }
                    client.Close();
                }) { IsBackground = true }.Start();
            }
        }

        private void ServeHttp()
        {
            while (!m_stopped)
            {
                HttpListenerContext context;
                try { context = m_http.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                if (!Authorized(context.Request.Headers["Authorization"]))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"JVC camera\"");
                    response.Close();
                    return;
                }
                string raw = context.Request.RawUrl;
                int q = raw.IndexOf('?');
                string path = (q < 0 ? raw : raw.Substring(0, q)).Trim('/');
                var query = q < 0 ? new string[0] : raw.Substring(q + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
                string entry = path + "?" + string.Join("&", query);
                lock (m_lock) { m_log.Add(entry); }
                Log.WriteLine("JvcCamera: " + entry);

                if (path == "api/param")
                {
                    Write(response, "text/html", Encoding.ASCII.GetBytes(Param(query)));
                }
                else if (path == "api/video")
                {
                    Video(response, query);
                }
                else
                {
                    response.StatusCode = 404;
                    response.Close();
                }
            }
            catch (Exception)
            {
                try { response.Abort(); } catch (Exception) { }
            }
        }

        private bool Authorized(string header)
        {
            if (header == null || !header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string pair = Encoding.ASCII.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
            return pair == UserName + ":" + Password;
        }

        /// <summary>One reply line for each name asked ("name") or set ("name=value").</summary>
        private string Param(string[] query)
        {
            var page = new StringBuilder();
            foreach (var item in query)
            {
                int eq = item.IndexOf('=');
                string name = eq < 0 ? item : item.Substring(0, eq);
                lock (m_lock)
                {
                    string current;
                    if (!m_params.TryGetValue(name, out current))
                    {
                        page.Append(item).Append("&451 Not Found<BR>\r\n");
                        continue;
                    }
                    if (eq < 0)
                    {
                        page.Append(name).Append('=').Append(current).Append("&200 OK<BR>\r\n");
                        continue;
                    }
                    string value = item.Substring(eq + 1);
                    if (!Accepts(name, value))
                    {
                        page.Append(item).Append("&461 Invalid Value<BR>\r\n");
                        continue;
                    }
                    Apply(name, value);
                    page.Append(name).Append('=').Append(value).Append("&200 OK<BR>\r\n");
                }
                if (eq > 0 && name.StartsWith("peripheral.input_pin", StringComparison.OrdinalIgnoreCase))
                {
                    SendEvent(item);
                }
                else if (eq > 0 && name.Equals("camera.detection.status", StringComparison.OrdinalIgnoreCase))
                {
                    SendEvent("video.input(1).detection(motion).status=" + item.Substring(eq + 1));
                }
            }
            return page.ToString();
        }

        private static bool Accepts(string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "system.model":
                case "network.interface.mac":
                    return false;
                case "camera.identify":
                case "camera.detection.status":
                case "network.interface.dhcp.status":
                    return value == "on" || value == "off";
                case "system.status":
                case "network.interface(1).status":
                case "network.http(configuration).status":
                    return value == "restart" || value == "initialize";
                case "system.mode":
                    return value.StartsWith("pattern", StringComparison.Ordinal);
            }
            if (name.StartsWith("network.destination(", StringComparison.OrdinalIgnoreCase) && name.EndsWith(".status", StringComparison.OrdinalIgnoreCase))
            {
                return value == "start" || value == "stop" || value == "save";
            }
            if (name.EndsWith(".framesize", StringComparison.OrdinalIgnoreCase))
            {
                return value == "qvga" || value == "vga" || value == "quadvga";
            }
            return value.Length > 0;
        }

        private void Apply(string name, string value)
        {
            if (name.StartsWith("network.destination(", StringComparison.OrdinalIgnoreCase) && value == "save")
            {
                return;
            }
            if (value == "restart")
            {
                // A system restart drops the pushed streams; the stand-in itself stays up.
                foreach (var key in m_params.Keys.Where(k => k.StartsWith("network.destination(") && k.EndsWith(".status")).ToList())
                {
                    m_params[key] = "stop";
                }
                return;
            }
            m_params[name] = value;
        }

        /// <summary>api/video?encode=jpeg: a few multipart JPEG parts; encode=mpeg4: a short MPEG-4 elementary stream.</summary>
        private void Video(HttpListenerResponse response, string[] query)
        {
            string encode = query.Where(i => i.StartsWith("encode=")).Select(i => i.Substring(7)).FirstOrDefault() ?? "jpeg";
            if (encode == "mpeg4")
            {
                // Visual object sequence start, then its end: an empty but well-formed stream.
                Write(response, "video/mp4v-es", new byte[] { 0, 0, 1, 0xB0, 0x01, 0, 0, 1, 0xB1 });
                return;
            }
            if (encode != "jpeg")
            {
                response.StatusCode = 400;
                response.Close();
                return;
            }
            // Each part holds the JPEG start and end markers only: nothing in the driver decodes them.
            var frame = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
            var body = new System.IO.MemoryStream();
            for (int i = 0; i < 3; i++)
            {
                var head = Encoding.ASCII.GetBytes("--myboundary\r\nContent-Type: image/jpeg\r\nContent-Length: " + frame.Length + "\r\n\r\n");
                body.Write(head, 0, head.Length);
                body.Write(frame, 0, frame.Length);
                body.Write(new byte[] { 13, 10 }, 0, 2);
            }
            // This stub sends three parts with a fixed Content-Length and then closes the
            // response, so a reader sees the stream end after three frames; a camera's
            // multipart/x-mixed-replace push keeps sending parts until the client disconnects.
            Write(response, "multipart/x-mixed-replace;boundary=myboundary", body.ToArray());
        }

        private static void Write(HttpListenerResponse response, string contentType, byte[] body)
        {
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        public void Dispose()
        {
            m_stopped = true;
            try { m_http?.Close(); } catch (Exception) { }
            try { m_events?.Stop(); } catch (Exception) { }
            lock (m_lock)
            {
                foreach (var client in m_eventClients)
                {
                    client.Close();
                }
                m_eventClients.Clear();
            }
        }
    }
}
