// Stands in for a Quaretia video encoder's HTTP nvc-cgi API (driver 008_DalraVan): not the vendor's
// firmware, only the two pages the driver's jobs ask for, answered from a parameter table of its
// own, on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    /// <summary>
    /// Devices DalraVanEncoder PORT: answers
    /// <c>nvc-cgi/admin/param.fcgi?action=list&amp;group=A,B.*</c> with the <c>Key=Value</c> lines of
    /// its table under each group (case-insensitive), <c>action=update&amp;group=G&amp;k=v...</c> by
    /// setting the table's existing keys <c>G.k</c>, and <c>nvc-cgi/ptz/ptz2.fcgi</c> (query=ptzinfo,
    /// continuous pan/tilt/zoom steps, presets, patterns, iris steps, autofocus, getcurposition)
    /// from a small PTZ state. Errors are one line <c>#code|message</c>, a done update
    /// <c>#200|OK</c>. Requests need HTTP Basic credentials (401 otherwise).
    /// </summary>
    public sealed class DalraVanEncoder : IDevice
    {
        private const string ParamPath = "nvc-cgi/admin/param.fcgi";
        private const string PtzPath = "nvc-cgi/ptz/ptz2.fcgi";

        private readonly object m_lock = new object();
        private readonly List<string> m_requests = new List<string>();
        private readonly SortedDictionary<string, string> m_table = new SortedDictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, double[]> m_presets = new Dictionary<int, double[]>();
        private TcpListener m_listener;

        public DalraVanEncoder()
        {
            Set("Network.eth0.mac", "00:13:E2:00:00:08");
            Set("Brand.prodshortname", "QE-1000");
            Set("Version.firmware", "1.0.8");
            Set("System.Info.nbrofvideoin", "1");
            Set("System.Info.option.ptzcam", "tbt");
            Set("System.Power.control", "none");
            Set("VideoIn.Ch0.standard", "ntsc");
            Set("VideoCodec.Ch0.nbrofstream", "2");
            for (var st = 0; st < 2; st++)
            {
                Set($"VideoCodec.Ch0.St{st}.enable", "yes");
                Set($"VideoCodec.Ch0.St{st}.standard", st == 0 ? "h264" : "mjpeg");
                foreach (var codec in new[] { "h264", "mpeg4", "mjpeg" })
                {
                    Set($"VideoCodec.Ch0.St{st}.{codec}.resolution", st == 0 ? "1920x1080" : "640x360");
                    Set($"VideoCodec.Ch0.St{st}.{codec}.maxfps", "30");
                    Set($"VideoCodec.Ch0.St{st}.{codec}.qvalue", "5");
                    if (codec != "mjpeg")
                    {
                        Set($"VideoCodec.Ch0.St{st}.{codec}.bitrate", "4000");
                        Set($"VideoCodec.Ch0.St{st}.{codec}.maxbitrate", "8000");
                        Set($"VideoCodec.Ch0.St{st}.{codec}.pcount", "30");
                    }
                }
            }
            Set("server.rtsp.nbrofrtsp", "1");
            Set("server.rtsp.s0.enable", "no");
            Set("server.rtsp.s0.port", "8554");
            Set("server.rtsp.s0.h264type", "bytestream");
            for (var rtp = 0; rtp < 2; rtp++)
            {
                foreach (var group in new[] { $"server.rtsp.s0.unicast.rtp{rtp}", $"server.rtsp.s0.rtp{rtp}" })
                {
                    Set(group + ".enable", "no");
                    Set(group + ".packetsize", "1400");
                    Set(group + ".port", "0");
                    Set(group + ".name", string.Empty);
                }
                Set($"server.rtsp.s0.rtp{rtp}.ipaddress", "0.0.0.0");
            }
        }

        public string UserName { get; set; } = "root";
        public string Password { get; set; } = "pass";
        public int PtzId { get; set; } = 1;

        /// <summary>The port the encoder listens on (the first one given, 0 for any free port).</summary>
        public int Port { get; private set; }

        /// <summary>Warm boots asked for (system.power control=warmboot).</summary>
        public int Reboots { get; private set; }

        /// <summary>PTZ state: position (pan and tilt in degrees, zoom in percent), iris steps, autofocus, patterns.</summary>
        public double Pan { get; private set; }
        public double Tilt { get; private set; }
        public double Zoom { get; private set; }
        public int Iris { get; private set; }
        public bool AutoFocus { get; private set; } = true;
        public int RunningPattern { get; private set; } = -1;
        public int MemorizingPattern { get; private set; } = -1;

        public int[] Presets
        {
            get { lock (m_lock) { return m_presets.Keys.OrderBy(k => k).ToArray(); } }
        }

        /// <summary>Every request line's path and query (unescaped), in the order received.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        public string this[string key]
        {
            get { lock (m_lock) { return m_table.TryGetValue(key, out var value) ? value : null; } }
            set { Set(key, value); }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "DalraVanEncoder" }.Start();
        }

        public void Dispose()
        {
            m_listener?.Stop();
        }

        private void Set(string key, string value)
        {
            lock (m_lock)
            {
                m_table[key] = value;
            }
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
                    // The method in the request line is ignored, so a POST is answered as a GET
                    // would be. Of the headers only Authorization is kept, and a request body is
                    // never read, unlike an HTTP/1.1 server, which reads Content-Length bytes of
                    // body.
                    var requestLine = reader.ReadLine();
                    string header, authorization = null;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                        if (header.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase))
                        {
                            authorization = header.Substring("Authorization:".Length).Trim();
                        }
                    }
                    if (requestLine == null)
                    {
                        return;
                    }
                    int status;
                    var body = Authorized(authorization) ? Answer(requestLine.Split(' ')[1], out status) : Refuse(out status);
                    var bytes = Encoding.ASCII.GetBytes(body);
                    // One reply per connection, always followed by a close, even where HTTP/1.1
                    // would keep the connection alive. A 401 adds a Basic challenge so a client
                    // can retry with credentials.
                    var head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: text/plain\r\nContent-Length: {2}\r\n{3}Connection: close\r\n\r\n",
                        status, status == 200 ? "OK" : status == 401 ? "Unauthorized" : "Not Found", bytes.Length,
                        status == 401 ? "WWW-Authenticate: Basic realm=\"nvc\"\r\n" : string.Empty);
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                catch (IOException)
                {
                }
            }
        }

        private bool Authorized(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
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

        private static string Refuse(out int status)
        {
            status = 401;
            return "#401|Unauthorized\r\n";
        }

        private string Answer(string target, out int status)
        {
            status = 200;
            var q = target.IndexOf('?');
            var path = (q < 0 ? target : target.Substring(0, q)).TrimStart('/');
            var query = (q < 0 ? string.Empty : target.Substring(q + 1))
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(kv => kv.Split(new[] { '=' }, 2))
                .Select(kv => new KeyValuePair<string, string>(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty))
                .ToList();
            lock (m_lock)
            {
                m_requests.Add("/" + path + (query.Count == 0 ? string.Empty : "?" + string.Join("&", query.Select(kv => kv.Key + "=" + kv.Value))));
                if (path == ParamPath)
                {
                    return Param(query);
                }
                if (path == PtzPath)
                {
                    return Ptz(query);
                }
            }
            status = 404;
            return "#404|Not Found\r\n";
        }

        private static string Get(List<KeyValuePair<string, string>> query, string name)
        {
            return query.Where(kv => kv.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Select(kv => kv.Value).FirstOrDefault();
        }

        private IEnumerable<string> KeysUnder(string group)
        {
            group = group.Trim();
            if (group.EndsWith(".*"))
            {
                group = group.Substring(0, group.Length - 2);
            }
            return m_table.Keys.Where(k => k.Equals(group, StringComparison.OrdinalIgnoreCase) ||
                                           k.StartsWith(group + ".", StringComparison.OrdinalIgnoreCase));
        }

        private string Param(List<KeyValuePair<string, string>> query)
        {
            var action = Get(query, "action");
            var group = Get(query, "group");
            if (string.IsNullOrEmpty(group))
            {
                return "#400|Missing group\r\n";
            }
            switch (action)
            {
                case "list":
                    var lines = new List<string>();
                    foreach (var g in group.Split(','))
                    {
                        var keys = KeysUnder(g).ToList();
                        if (keys.Count == 0)
                        {
                            return "#404|Unknown group " + g + "\r\n";
                        }
                        lines.AddRange(keys.Select(k => k + "=" + m_table[k]));
                    }
                    return string.Join("\r\n", lines) + "\r\n";
                case "update":
                    var updates = query.Where(kv => kv.Key != "action" && kv.Key != "group").ToList();
                    var unknown = updates.FirstOrDefault(kv => !m_table.ContainsKey(group + "." + kv.Key));
                    if (updates.Count == 0 || unknown.Key != null)
                    {
                        return "#400|Unknown parameter " + group + "." + unknown.Key + "\r\n";
                    }
                    foreach (var kv in updates)
                    {
                        m_table[group + "." + kv.Key] = kv.Value;
                        if (group.Equals("system.power", StringComparison.OrdinalIgnoreCase) && kv.Key == "control" && kv.Value == "warmboot")
                        {
                            Reboots++;
                        }
                    }
                    return "#200|OK\r\n";
                default:
                    return "#400|Unknown action\r\n";
            }
        }

        private string Ptz(List<KeyValuePair<string, string>> query)
        {
            if (Get(query, "query") == "ptzinfo")
            {
                return "ptzid=" + PtzId + "\r\n";
            }
            if (Get(query, "ptzid") != PtzId.ToString(CultureInfo.InvariantCulture))
            {
                return "#400|Unknown ptzid\r\n";
            }
            foreach (var kv in query.Where(kv => kv.Key != "ptzid"))
            {
                int number;
                int.TryParse(kv.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number);
                switch (kv.Key)
                {
                    case "cpantiltmove":
                        var speeds = kv.Value.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                        // A continuous pan/tilt command is applied once, as a fixed step of the
                        // given speeds added to the position. A real continuous PTZ move keeps
                        // moving at that speed until a stop command, so here repeated or
                        // zero-speed commands only shift or keep the position.
                        Pan += speeds[0];
                        Tilt += speeds[1];
                        break;
                    case "czoommove":
                        // Continuous zoom is likewise a single step of the given amount, clamped
                        // to 0..100, rather than motion that lasts until stopped. For example,
                        // Zoom 95 with czoommove=10 gives 100.
                        Zoom = Math.Max(0, Math.Min(100, Zoom + number));
                        break;
                    case "getcurposition":
                        return string.Format(CultureInfo.InvariantCulture, "getcurposition={0},{1},{2}\r\n", Pan, Tilt, Zoom);
                    case "storedevicepreset":
                        m_presets[number] = new[] { Pan, Tilt, Zoom };
                        break;
                    case "gotodevicepreset":
                        if (!m_presets.TryGetValue(number, out var position))
                        {
                            return "#404|Unknown preset\r\n";
                        }
                        Pan = position[0];
                        Tilt = position[1];
                        Zoom = position[2];
                        break;
                    case "removedevicepreset":
                        m_presets.Remove(number);
                        break;
                    case "startpattern":
                        MemorizingPattern = number;
                        break;
                    case "callpattern":
                        RunningPattern = number;
                        break;
                    case "stoppattern":
                        RunningPattern = -1;
                        MemorizingPattern = -1;
                        break;
                    case "stepmove":
                        Iris += kv.Value == "irisopen" ? 1 : kv.Value == "irisclose" ? -1 : 0;
                        break;
                    case "autofocus":
                        AutoFocus = number == 0;
                        break;
                    default:
                        return "#400|Unknown command " + kv.Key + "\r\n";
                }
            }
            return "#200|OK\r\n";
        }
    }
}
