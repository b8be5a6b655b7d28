// Stands in for an "Evderel" camera's HTTP cgi-bin interface (driver 011_SeldeTix): not the vendor's
// firmware, only what the driver's jobs ask for, on 127.0.0.1, and the motion HTTP hits the camera
// sends to the event server it was given.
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
    /// Devices SeldeTixCamera PORT: answers cgi-bin/admin/param.cgi (action=list&amp;group=NAME gives
    /// "root.NAME=value" lines from its parameter table, an unknown name "# Error"; action=update
    /// sets them and answers "OK"), cgi-bin/admin/restart.cgi, cgi-bin/com/ptz.cgi (moves, focus,
    /// preset recall, query=position) and cgi-bin/com/ptzconfig.cgi (preset store and removal), all
    /// behind HTTP Basic (root / pass). Motion(), or a GET of /motion on the same port, sends a
    /// GET to EventServers.HTTP.H0.Address + "?" + Event.E1.Actions.A8.CustomParams when the event
    /// and its HTTP action are enabled.
    /// </summary>
    public sealed class SeldeTixCamera : IDevice
    {
        private readonly object m_lock = new object();
        private readonly Dictionary<string, string> m_params = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<int, double[]> m_presets = new Dictionary<int, double[]>();
        private readonly List<string> m_requests = new List<string>();
        private TcpListener m_listener;

        public SeldeTixCamera()
        {
            m_params["Network.eth0.MACAddress"] = "00:40:8C:12:34:56";
            m_params["Brand.ProdFullName"] = "Evderel FS-IP 5000";
            m_params["Image.I0.Appearance.Resolution"] = "640x480,1920x1080,disable";
            m_params["Properties.PTZ.PTZ"] = "P/T/Z cam";
            m_params["EventServers.HTTP.H0.Address"] = string.Empty;
            m_params["Event.E1.Enabled"] = "no";
            m_params["Event.E1.Actions.A8.Enabled"] = "no";
            m_params["Event.E1.Actions.A8.Server"] = string.Empty;
            m_params["Event.E1.Actions.A8.CustomParams"] = string.Empty;
            for (int i = 0; i < 10; i++)
            {
                m_params["Motion.M" + i + ".Enabled"] = "yes";
            }
            m_params["Motion.M0.TimeInterval"] = "10";
            m_params["Motion.M0.SamplingInterval"] = "2";
            m_params["Motion.M0.Sensitivity"] = "50";
            m_params["Motion.M0.DetectionLevel"] = "50";
            m_params["Motion.M0.Left"] = "0";
            m_params["Motion.M0.Right"] = "100";
            m_params["Motion.M0.Top"] = "0";
            m_params["Motion.M0.Bottom"] = "100";
            m_params["pan"] = "0";
            m_params["tilt"] = "0";
            m_params["zoom"] = "0";
        }

        public string UserName { get; set; } = "root";
        public string Password { get; set; } = "pass";

        /// <summary>The port the camera listens on (the first one given, 0 for any free port).</summary>
        public int Port { get; private set; }

        /// <summary>Restarts asked for through restart.cgi.</summary>
        public int Restarts { get; private set; }

        /// <summary>Every authorized request's path and query as received, in order.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        /// <summary>A parameter as the camera holds it (param.cgi names, and pan/tilt/zoom, the last
        /// ptz.cgi move values, autofocus), or null.</summary>
        public string this[string name]
        {
            get { lock (m_lock) { string v; return m_params.TryGetValue(name, out v) ? v : null; } }
            set { lock (m_lock) { m_params[name] = value; } }
        }

        public bool HasPreset(int number)
        {
            lock (m_lock) { return m_presets.ContainsKey(number); }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "SeldeTixCamera" }.Start();
        }

        public void Dispose()
        {
            m_listener?.Stop();
        }

        /// <summary>
        /// Motion seen: the camera's event E1 runs its HTTP action A8 when both are enabled and the
        /// action's server is H0. Returns the URL hit, or null when nothing was sent.
        /// </summary>
        public string Motion()
        {
            string url;
            lock (m_lock)
            {
                if (m_params["Event.E1.Enabled"] != "yes" || m_params["Event.E1.Actions.A8.Enabled"] != "yes" ||
                    m_params["Event.E1.Actions.A8.Server"] != "H0" || m_params["EventServers.HTTP.H0.Address"].Length == 0)
                {
                    return null;
                }
                url = m_params["EventServers.HTTP.H0.Address"] + "?" + m_params["Event.E1.Actions.A8.CustomParams"];
            }
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 5000;
            request.KeepAlive = false;
            using (request.GetResponse())
            {
            }
            return url;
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
                    if (requestLine == null)
                    {
                        return;
                    }
                    string authorization = null;
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                        if (header.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase))
                        {
                            authorization = header.Substring("Authorization:".Length).Trim();
                        }
                    }
                    var target = requestLine.Split(' ')[1];
                    int status;
                    string body = Answer(target, authorization, out status);
                    var bytes = Encoding.ASCII.GetBytes(body);
                    var head = "HTTP/1.1 " + (status == 200 ? "200 OK" : status == 401 ? "401 Unauthorized" : "404 Not Found") + "\r\n" +
                               (status == 401 ? "WWW-Authenticate: Basic realm=\"Evderel\"\r\n" : string.Empty) +
                               "Content-Type: text/plain\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                catch (Exception)
                {
                }
            }
        }

        private string Answer(string target, string authorization, out int status)
        {
            status = 200;
            var path = target.Split('?')[0].TrimStart('/');
            var query = ParseQuery(target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : string.Empty);

            if (path == "motion")
            {
                return (Motion() ?? "no event sent") + "\r\n";
            }

            var expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(UserName + ":" + Password));
            if (authorization != expected)
            {
                status = 401;
                return "Unauthorized\r\n";
            }

            lock (m_lock)
            {
                m_requests.Add(target);
                switch (path)
                {
                    case "cgi-bin/admin/param.cgi":
                        return Param(query);
                    case "cgi-bin/admin/restart.cgi":
                        // Restart only increments the counter: the parameters, the presets and the
                        // listener stay as they were, and the camera keeps answering at once,
                        // whereas a real camera drops its connections and stops answering while it
                        // reboots.
                        Restarts++;
                        return "Restarting\r\n";
                    case "cgi-bin/com/ptz.cgi":
                        return Ptz(query);
                    case "cgi-bin/com/ptzconfig.cgi":
                        return PtzConfig(query);
                    default:
                        status = 404;
                        return "Not found\r\n";
                }
            }
        }

        private string Param(List<KeyValuePair<string, string>> query)
        {
            var action = query.Where(kv => kv.Key == "action").Select(kv => kv.Value).FirstOrDefault();
            var sb = new StringBuilder();
            if (action == "list")
            {
                foreach (var name in query.Where(kv => kv.Key == "group").Select(kv => kv.Value))
                {
                    if (!m_params.ContainsKey(name) || IsPtzState(name))
                    {
                        return "# Error: Error -1 getting param in group '" + name + "'\r\n";
                    }
                    sb.Append("root.").Append(name).Append('=').Append(m_params[name]).Append("\r\n");
                }
                return sb.ToString();
            }
            if (action == "update")
            {
                var pairs = query.Where(kv => kv.Key != "action").ToList();
                var unknown = pairs.FirstOrDefault(kv => !m_params.ContainsKey(kv.Key) || IsPtzState(kv.Key));
                if (unknown.Key != null)
                {
                    return "# Error: Error setting '" + unknown.Key + "'\r\n";
                }
                foreach (var kv in pairs)
                {
                    m_params[kv.Key] = kv.Value;
                }
                return "OK\r\n";
            }
            return "# Error: Unknown action '" + action + "'\r\n";
        }

        private static bool IsPtzState(string name)
        {
            return name == "pan" || name == "tilt" || name == "zoom";
        }

        private string Ptz(List<KeyValuePair<string, string>> query)
        {
            if (m_params["Properties.PTZ.PTZ"].Length == 0)
            {
                return "Error: no PTZ\r\n";
            }
            foreach (var kv in query)
            {
                switch (kv.Key)
                {
                    case "query":
                        if (kv.Value != "position")
                        {
                            return "Error: unknown query\r\n";
                        }
                        return "pan=" + m_params["pan"] + "\r\ntilt=" + m_params["tilt"] + "\r\nzoom=" + m_params["zoom"] + "\r\n";
                    case "pan":
                    case "tilt":
                    case "zoom":
                        m_params[kv.Key] = kv.Value;
                        break;
                    case "rpan":
                    case "rtilt":
                        var axis = kv.Key.Substring(1);
                        m_params[axis] = (Number(m_params[axis]) + Number(kv.Value)).ToString(CultureInfo.InvariantCulture);
                        break;
                    case "gotoserverpresetno":
                        double[] preset;
                        if (!m_presets.TryGetValue((int)Number(kv.Value), out preset))
                        {
                            return "Error: no preset " + kv.Value + "\r\n";
                        }
                        m_params["pan"] = preset[0].ToString(CultureInfo.InvariantCulture);
                        m_params["tilt"] = preset[1].ToString(CultureInfo.InvariantCulture);
                        m_params["zoom"] = preset[2].ToString(CultureInfo.InvariantCulture);
                        break;
                    case "continuouspantiltmove":
                    case "continuouszoommove":
                    case "continuousfocusmove":
                    case "autofocus":
                        // Continuous moves, focus moves and autofocus only store the value that
                        // was sent, and pan, tilt and zoom stay where they are; a real camera
                        // keeps moving until it is told to stop.
                        m_params[kv.Key] = kv.Value;
                        break;
                    default:
                        return "Error: unknown command '" + kv.Key + "'\r\n";
                }
            }
            return string.Empty;
        }

        private string PtzConfig(List<KeyValuePair<string, string>> query)
        {
            foreach (var kv in query)
            {
                var number = (int)Number(kv.Value);
                switch (kv.Key)
                {
                    case "setserverpresetno":
                        m_presets[number] = new[] { Number(m_params["pan"]), Number(m_params["tilt"]), Number(m_params["zoom"]) };
                        break;
                    case "removeserverpresetno":
                        m_presets.Remove(number);
                        break;
                    default:
                        return "Error: unknown command '" + kv.Key + "'\r\n";
                }
            }
            return string.Empty;
        }

        private static double Number(string text)
        {
            double value;
            return double.TryParse(text, NumberStyles.Any, CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        private static List<KeyValuePair<string, string>> ParseQuery(string query)
        {
            return query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(part => part.Split(new[] { '=' }, 2))
                .Select(kv => new KeyValuePair<string, string>(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : string.Empty))
                .ToList();
        }
    }
}
