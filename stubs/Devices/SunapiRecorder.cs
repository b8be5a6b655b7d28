// Stands in for a SUNAPI network video recorder (driver 009_SunapiUnitDriver with 063_SunapiCommon):
// not the vendor's firmware, only the stw-cgi pages the driver's jobs ask for, its event monitor
// stream and its UDP "IP scanner" discovery answer, on 127.0.0.1.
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
    /// Devices SunapiRecorder PORT: an NVR with two channels answering over HTTP (Basic
    /// authentication) from its own state: system.cgi deviceinfo (model, MAC, type NVR) and power
    /// (restart, counted); attributes.cgi/attributes and /cgis (channels, profiles, codecs, PTZ on
    /// channel 0, two alarm inputs, one output, recording search); media.cgi videoprofile,
    /// videoprofilepolicy, streamuri and audiooutput; ptzcontrol.cgi query/absolute/relative/
    /// continuous/preset/home (moves change the position it reports); ptzconfig.cgi preset and autorun;
    /// image.cgi camera (channel 0's iris mode and F-number); io.cgi localoutput (its one output's
    /// sensor type and relay state);
    /// recording.cgi timeline (the recordings it holds); eventstatus.cgi monitor (a kept-open stream
    /// of its event states, sent at once, on each change and every Periodicity seconds). Unknown
    /// requests get the four-line "NG" error page. On UDP it answers the discovery request sent to
    /// port 7603 of its address with a scan response to port 7613 of that address.
    /// </summary>
    public sealed class SunapiRecorder : IDevice
    {
        public const int DiscoveryPort = 7603;
        public const int DiscoveryAnswerPort = 7613;

        private readonly object m_lock = new object();
        private readonly List<string> m_requests = new List<string>();
        private readonly Dictionary<string, bool> m_eventStates = new Dictionary<string, bool>
        {
            { "Channel.0.MotionDetection", false },
            { "Channel.0.Tampering", false },
            { "Channel.1.MotionDetection", false },
            { "AlarmInput.1", false },
            { "AlarmInput.2", false },
        };
        private readonly List<Stream> m_monitors = new List<Stream>();
        private TcpListener m_listener;
        private UdpClient m_discovery;
        private IPAddress m_address;
        private volatile bool m_stopped;

        public string UserName { get; set; } = "admin";
        public string Password { get; set; } = "4321";
        public string MacAddress { get; set; } = "00:09:18:4A:00:09";
        public string Model { get; set; } = "SRM-872";
        public string DeviceType { get; set; } = "NVR";
        public string DeviceName { get; set; } = "SRM-872";

        /// <summary>Per channel: pan, tilt, zoom.</summary>
        public double[][] Positions { get; } = { new double[] { 0, 0, 1 }, new double[] { 0, 0, 1 } };

        /// <summary>Per channel: the preset numbers stored.</summary>
        public HashSet<int>[] Presets { get; } = { new HashSet<int>(), new HashSet<int>() };

        /// <summary>The last continuous move per channel ("Pan,Tilt,Zoom" speeds; "stop" after a stop).</summary>
        public string[] ContinuousMoves { get; } = { "stop", "stop" };

        /// <summary>Channel 0's iris: its mode (Auto or Manual) and F-number.</summary>
        public string IrisMode { get; set; } = "Manual";
        public string IrisFno { get; set; } = "F2.0";

        /// <summary>Channel 0's auto-run: its mode (Off, Home) and activation time.</summary>
        public string AutoRunMode { get; set; } = "Home";
        public string AutoRunActivationTime { get; set; } = "30";

        /// <summary>The local output's sensor type and its relay state (On or Off, io.cgi localoutput).</summary>
        public string LocalOutputSensor { get; set; } = "NormallyOpen";
        public string LocalOutputState { get; set; } = "Off";

        /// <summary>How many restarts were asked for (system.cgi power).</summary>
        public int Restarts { get; private set; }

        /// <summary>The port the recorder listens on over HTTP (the first one given, 0 for any free port).</summary>
        public int Port { get; private set; }

        /// <summary>Whether the UDP discovery responder could be opened.</summary>
        public bool DiscoveryListening { get { return m_discovery != null; } }

        /// <summary>Every HTTP request's path and query, in the order received.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_address = address;
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "SunapiRecorder" }.Start();
            StartDiscovery(address);
        }

        /// <summary>
        /// Sets one event state (e.g. "Channel.0.MotionDetection", "AlarmInput.1") and sends the
        /// states to every open monitor stream.
        /// </summary>
        public void SetEvent(string name, bool value)
        {
            lock (m_lock)
            {
                m_eventStates[name] = value;
            }
            SendEventStates();
        }

        public void Dispose()
        {
            m_stopped = true;
            m_listener?.Stop();
            m_discovery?.Close();
            lock (m_lock)
            {
                foreach (var monitor in m_monitors)
                {
                    try { monitor.Close(); } catch (Exception) { }
                }
                m_monitors.Clear();
            }
        }

        // ---------- UDP discovery ----------

        /// <summary>
        /// The driver sends its request to the address its configuration names: the responder binds
        /// the address given.
        /// </summary>
        private void StartDiscovery(IPAddress address)
        {
            foreach (var bindAddress in new[] { address })
            {
                try
                {
                    var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                    socket.Bind(new IPEndPoint(bindAddress, DiscoveryPort));
                    m_discovery = new UdpClient { Client = socket };
                    new Thread(ServeDiscovery) { IsBackground = true, Name = "SunapiRecorder discovery" }.Start();
                    return;
                }
                catch (SocketException e)
                {
                    Console.WriteLine("SunapiRecorder: discovery on " + bindAddress + ":" + DiscoveryPort + " not opened: " + e.Message);
                }
            }
        }

        private void ServeDiscovery()
        {
            while (!m_stopped)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var request = m_discovery.Receive(ref from);
                    // Byte 0 is the request mode: 1 is a scan request.
                    if (request.Length < 1 || request[0] != 1)
                    {
                        continue;
                    }
                    Console.WriteLine("SunapiRecorder: discovery request from " + from);
                    var answer = ScanResponse();
                    using (var sender = new UdpClient())
                    {
                        sender.Send(answer, answer.Length, new IPEndPoint(m_address, DiscoveryAnswerPort));
                    }
                }
                catch (Exception)
                {
                    if (m_stopped)
                    {
                        return;
                    }
                }
            }
        }

        /// <summary>The 334-byte scan response (packed, little-endian, ANSI strings).</summary>
        private byte[] ScanResponse()
        {
            var bytes = new List<byte>();
            Action<string, int> text = (value, size) => bytes.AddRange(Encoding.ASCII.GetBytes((value ?? string.Empty).PadRight(size, '\0').Substring(0, size - 1) + "\0"));
            Action<ushort> word = value => bytes.AddRange(BitConverter.GetBytes(value));
            bytes.AddRange(BitConverter.GetBytes(1u));          // Version
            bytes.Add(11);                                      // Mode: scan response
            text(string.Empty, 18);                             // PacketId
            text(MacAddress, 18);
            text(m_address.ToString(), 16);                     // IpAddr
            text("255.0.0.0", 16);                              // SubnetMask
            text(m_address.ToString(), 16);                     // Gateway
            text(string.Empty, 20);                             // Password
            bytes.Add(0);                                       // reserved
            word((ushort)Port);                                 // Port (the HTTP port the driver reports)
            bytes.Add(0);                                       // Status
            text(DeviceName, 10);
            bytes.Add(0);                                       // reserved
            word((ushort)Port);                                 // HttpPort
            word(4520);                                         // DevicePort
            word(0); word(0); word(0); word(0);                 // Tcp, Udp, Upload, Multicast ports
            bytes.Add(0);                                       // NetworkMode
            text(string.Empty, 128);                            // DdnsUrl
            bytes.Add(0);                                       // IpSetting
            text(string.Empty, 68);                             // RemoteName
            return bytes.ToArray();
        }

        // ---------- HTTP ----------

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
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var keepOpen = false;
            try
            {
                var stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                var requestLine = reader.ReadLine();
                string header;
                string authorization = null;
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
                var target = requestLine.Split(' ')[1];
                lock (m_lock)
                {
                    m_requests.Add(target);
                }
                Console.WriteLine("SunapiRecorder: GET " + target);
                if (!Authorized(authorization))
                {
                    Write(stream, "HTTP/1.1 401 Unauthorized\r\nWWW-Authenticate: Basic realm=\"iPOLiS\"\r\n", "401 Unauthorized\r\n");
                    return;
                }
                var q = target.IndexOf('?');
                var path = (q < 0 ? target : target.Substring(0, q)).Trim('/');
                var query = (q < 0 ? string.Empty : target.Substring(q + 1))
                    .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                    .Select(kv => kv.Split(new[] { '=' }, 2))
                    .GroupBy(kv => Uri.UnescapeDataString(kv[0]))
                    .ToDictionary(g => g.Key, g => g.First().Length > 1 ? Uri.UnescapeDataString(g.First()[1]) : string.Empty);
                if (path == "stw-cgi/eventstatus.cgi" && Get(query, "msubmenu") == "eventstatus" && Get(query, "action") == "monitor")
                {
                    keepOpen = true;
                    Monitor(stream);
                    return;
                }
                string contentType;
                var body = Answer(path, query, out contentType);
                Write(stream, "HTTP/1.1 200 OK\r\nContent-Type: " + contentType + "\r\n", body);
            }
            catch (IOException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
            finally
            {
                if (!keepOpen)
                {
                    client.Close();
                }
            }
        }

        internal bool Authorized(string authorization)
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

        private static void Write(Stream stream, string head, string body)
        {
            var bytes = Encoding.ASCII.GetBytes(body);
            var headBytes = Encoding.ASCII.GetBytes(head + "Content-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static string Get(Dictionary<string, string> query, string name)
        {
            string value;
            return query.TryGetValue(name, out value) ? value : null;
        }

        private static int GetInt(Dictionary<string, string> query, string name, int otherwise)
        {
            int value;
            return int.TryParse(Get(query, name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : otherwise;
        }

        private static string Lines(IEnumerable<string> lines)
        {
            return string.Concat(lines.Select(l => l + "\r\n"));
        }

        private static string Error(int code, string details)
        {
            return "NG\r\nError Code: " + code + "\r\nError Details:\r\n" + details + "\r\n";
        }

        internal string Answer(string path, Dictionary<string, string> query, out string contentType)
        {
            contentType = "text/plain";
            var submenu = Get(query, "msubmenu");
            var action = Get(query, "action");
            lock (m_lock)
            {
                switch (path)
                {
                    case "stw-cgi/attributes.cgi/attributes":
                        contentType = "text/xml";
                        return AttributesXml;
                    case "stw-cgi/attributes.cgi/cgis":
                        contentType = "text/xml";
                        return CgisXml;
                    case "stw-cgi/system.cgi":
                        if (submenu == "deviceinfo" && action == "view")
                        {
                            // The serial number and firmware version are fixed strings here,
                            // whereas a real recorder reports its own.
                            return Lines(new[] { "Model=" + Model, "SerialNumber=ZB4V60000009", "FirmwareVersion=2.10_190605", "ConnectedMACAddress=" + MacAddress, "DeviceType=" + DeviceType });
                        }
                        if (submenu == "power" && (action == "control" || action == "set") && Get(query, "Mode") == "Restart")
                        {
                            // A restart is only counted: the listener, the monitor streams and all
                            // state stay as they were, whereas a real recorder drops its
                            // connections and stops answering while it restarts.
                            Restarts++;
                            return "OK\r\n";
                        }
                        break;
                    case "stw-cgi/media.cgi":
                        return Media(submenu, action, query);
                    case "stw-cgi/ptzcontrol.cgi":
                    case "stw-cgi/ptzconfig.cgi":
                        return Ptz(path.EndsWith("ptzconfig.cgi"), submenu, action, query);
                    case "stw-cgi/image.cgi":
                        if (submenu == "camera" && GetInt(query, "Channel", 0) == 0)
                        {
                            if (action == "view")
                            {
                                return Lines(new[] { "Camera.0.IrisMode=" + IrisMode, "Camera.0.IrisFno=" + IrisFno });
                            }
                            if (action == "set")
                            {
                                IrisMode = Get(query, "IrisMode") ?? IrisMode;
                                IrisFno = Get(query, "IrisFno") ?? IrisFno;
                                return "OK\r\n";
                            }
                        }
                        break;
                    case "stw-cgi/io.cgi":
                        if (submenu == "localoutput" && action == "view")
                        {
                            return Lines(new[] { "LocalOutput.1.Sensor=" + LocalOutputSensor });
                        }
                        if (submenu == "localoutput" && action == "updaterequest" && Get(query, "LocalOutput.1") != null)
                        {
                            LocalOutputState = Get(query, "LocalOutput.1");
                            return "OK\r\n";
                        }
                        break;
                    case "stw-cgi/recording.cgi":
                        if (submenu == "timeline" && action == "view")
                        {
                            var channel = GetInt(query, "ChannelIDList", 0);
                            // The same two recordings are always returned, one from 08:00 to 09:00
                            // and one from 12:00 to 12:30 UTC on the previous day, for whatever
                            // channel is asked, and every other query parameter is ignored; a real
                            // recorder reports what it has actually recorded.
                            var day = DateTime.UtcNow.Date.AddDays(-1);
                            return Lines(new[]
                            {
                                "TotalCount=2",
                                "Channel." + channel + ".Result.1.StartTime=" + day.AddHours(8).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                                "Channel." + channel + ".Result.1.EndTime=" + day.AddHours(9).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                                "Channel." + channel + ".Result.1.Type=Normal",
                                "Channel." + channel + ".Result.2.StartTime=" + day.AddHours(12).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                                "Channel." + channel + ".Result.2.EndTime=" + day.AddHours(12.5).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                                "Channel." + channel + ".Result.2.Type=MotionDetection",
                            });
                        }
                        break;
                }
            }
            return Error(608, "Not supported: " + path + " " + submenu + " " + action);
        }

        // Two profiles per channel: 1 H.264 (the network and record profile), 2 MJPEG.
        private static readonly string[][] Profiles =
        {
            new[] { "H264", "1920x1080", "30", "4096", "H264", "True" },
            new[] { "MJPEG", "640x480", "10", "2048", "MJPEG", "False" },
        };

        private string Media(string submenu, string action, Dictionary<string, string> query)
        {
            var channel = GetInt(query, "Channel", 0);
            if (channel < 0 || channel >= Positions.Length)
            {
                return Error(604, "Invalid channel");
            }
            switch (submenu + "/" + action)
            {
                case "videoprofile/view":
                    var only = GetInt(query, "Profile", 0);
                    var lines = new List<string>();
                    for (var p = 1; p <= Profiles.Length; p++)
                    {
                        if (only != 0 && only != p)
                        {
                            continue;
                        }
                        var profile = Profiles[p - 1];
                        var key = "Channel." + channel + ".Profile." + p + ".";
                        lines.Add(key + "Name=" + profile[0]);
                        lines.Add(key + "EncodingType=" + profile[4]);
                        lines.Add(key + "Resolution=" + profile[1]);
                        lines.Add(key + "FrameRate=" + profile[2]);
                        lines.Add(key + "Bitrate=" + profile[3]);
                        lines.Add(key + "CompressionLevel=10");
                        lines.Add(key + "AudioInputEnable=" + profile[5]);
                        lines.Add(key + "RTPMulticastEnable=False");
                        lines.Add(key + "RTPMulticastAddress=224.126.0." + (channel * 10 + p));
                        lines.Add(key + "RTPMulticastPort=" + (5000 + channel * 10 + p * 2));
                        if (profile[4] == "H264")
                        {
                            lines.Add(key + "H264.BitrateControlType=VBR");
                            lines.Add(key + "H264.GOVLength=30");
                        }
                    }
                    return Lines(lines);
                case "videoprofilepolicy/view":
                    return Lines(Enumerable.Range(0, Positions.Length).SelectMany(c => new[]
                    {
                        "Channel." + c + ".NetworkProfile=1", "Channel." + c + ".RecordProfile=1", "Channel." + c + ".EventProfile=2",
                    }));
                case "streamuri/view":
                    var live = Get(query, "MediaType") != "Backup";
                    var port = Get(query, "RTSPOverHTTP") == "True" ? Port : 554;
                    return "URI=rtsp://" + m_address + ":" + port + "/" + (live ? "LiveChannel" : "PlaybackChannel") + "/" + channel +
                           "/media.smp/profile" + GetInt(query, "Profile", 1) + "/" + (Get(query, "TransportProtocol") ?? "UDP").ToLowerInvariant() + "\r\n";
                case "audiooutput/update":
                case "audiooutput/set":
                    return "OK\r\n";
            }
            return Error(601, "Invalid submenu or action");
        }

        private string Ptz(bool config, string submenu, string action, Dictionary<string, string> query)
        {
            var channel = GetInt(query, "Channel", 0);
            if (channel != 0)
            {
                return Error(604, "PTZ is not supported on this channel");
            }
            var position = Positions[channel];
            Func<string, double, double> number = (name, otherwise) =>
            {
                double value;
                return double.TryParse(Get(query, name), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : otherwise;
            };
            switch ((config ? "config:" : "control:") + submenu + "/" + action)
            {
                case "control:query/view":
                    return Lines(new[] { "Pan=" + position[0].ToString(CultureInfo.InvariantCulture), "Tilt=" + position[1].ToString(CultureInfo.InvariantCulture), "Zoom=" + position[2].ToString(CultureInfo.InvariantCulture) });
                case "control:absolute/control":
                    position[0] = number("Pan", position[0]);
                    position[1] = number("Tilt", position[1]);
                    position[2] = number("Zoom", position[2]);
                    return "OK\r\n";
                case "control:relative/control":
                    position[0] += number("Pan", 0);
                    position[1] += number("Tilt", 0);
                    position[2] += number("Zoom", 0);
                    return "OK\r\n";
                case "control:continuous/control":
                    // A continuous move only records its speeds and leaves Positions unchanged,
                    // whereas a real camera keeps turning until it is stopped. For example, Pan=5
                    // gives "5,0,0"; a request with no Pan, Tilt, Zoom or NormalizedSpeed gives
                    // "stop".
                    ContinuousMoves[channel] = Get(query, "NormalizedSpeed") == null && Get(query, "Pan") == null && Get(query, "Tilt") == null && Get(query, "Zoom") == null
                        ? "stop"
                        : number("Pan", 0).ToString(CultureInfo.InvariantCulture) + "," + number("Tilt", 0).ToString(CultureInfo.InvariantCulture) + "," + number("Zoom", 0).ToString(CultureInfo.InvariantCulture);
                    if (ContinuousMoves[channel] == "0,0,0")
                    {
                        ContinuousMoves[channel] = "stop";
                    }
                    return "OK\r\n";
                case "control:stop/control":
                    ContinuousMoves[channel] = "stop";
                    return "OK\r\n";
                case "control:home/control":
                    position[0] = 0; position[1] = 0; position[2] = 1;
                    return "OK\r\n";
                case "control:preset/control":
                    var preset = GetInt(query, "Preset", 0);
                    if (!Presets[channel].Contains(preset))
                    {
                        return Error(608, "Preset not found");
                    }
                    // Recalling a preset jumps to a position worked out from the preset's number,
                    // because preset/add stores only the number and not the position. Preset 3,
                    // for example, gives pan 30, tilt 3, zoom 1. A real recorder's camera goes
                    // back to the position that was stored.
                    position[0] = preset * 10; position[1] = preset; position[2] = 1;
                    return "OK\r\n";
                case "config:autorun/view":
                    return Lines(new[] { "Channel.0.Mode=" + AutoRunMode, "Channel.0.ActivationTime=" + AutoRunActivationTime });
                case "config:autorun/set":
                    AutoRunMode = Get(query, "Mode") ?? AutoRunMode;
                    AutoRunActivationTime = Get(query, "ActivationTime") ?? AutoRunActivationTime;
                    return "OK\r\n";
                case "config:preset/add":
                    Presets[channel].Add(GetInt(query, "Preset", 0));
                    return "OK\r\n";
                case "config:preset/remove":
                    Presets[channel].Remove(GetInt(query, "Preset", 0));
                    return "OK\r\n";
            }
            return Error(601, "Invalid submenu or action");
        }

        // ---------- Event monitor ----------

        private void Monitor(Stream stream)
        {
            var head = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Type: text/plain\r\nConnection: close\r\n\r\n");
            stream.Write(head, 0, head.Length);
            stream.Flush();
            lock (m_lock)
            {
                m_monitors.Add(stream);
            }
            SendEventStates();
            // The states are sent again every Periodicity seconds; a write that fails ends the stream.
            new Thread(() =>
            {
                while (!m_stopped)
                {
                    Thread.Sleep(5000);
                    lock (m_lock)
                    {
                        if (!m_monitors.Contains(stream))
                        {
                            return;
                        }
                    }
                    SendEventStates();
                }
            }) { IsBackground = true }.Start();
        }

        private void SendEventStates()
        {
            lock (m_lock)
            {
                var bytes = Encoding.ASCII.GetBytes(Lines(m_eventStates.Select(kv => kv.Key + "=" + (kv.Value ? "True" : "False"))));
                foreach (var monitor in m_monitors.ToList())
                {
                    try
                    {
                        monitor.Write(bytes, 0, bytes.Length);
                        monitor.Flush();
                    }
                    catch (Exception)
                    {
                        m_monitors.Remove(monitor);
                    }
                }
            }
        }

        // ---------- attributes.cgi ----------

        private static string Attribute(string name, string value)
        {
            return "<attribute name=\"" + name + "\" type=\"bool\" value=\"" + value + "\"/>";
        }

        private static readonly string AttributesXml =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<attributes>\n" +
            "<group name=\"System\"><category name=\"Limit\">" + Attribute("MaxChannel", "2") + "</category></group>\n" +
            "<group name=\"Media\">" +
            "<category name=\"Limit\">" + string.Concat(new[] { 0, 1 }.Select(c =>
                "<channel number=\"" + c + "\">" + Attribute("MaxProfile", "10") + Attribute("MaxAudioInput", "1") + Attribute("MaxAudioOutput", "1") + "</channel>")) + "</category>" +
            "<category name=\"Support\">" + string.Concat(new[] { 0, 1 }.Select(c =>
                "<channel number=\"" + c + "\">" + Attribute("VideoEncodingType", "H264,MJPEG") + Attribute("AudioIn", "True") +
                Attribute("AudioEncodingType", "G711") + Attribute("ChannelAudioOutput", "True") + Attribute("Stream.UDP", "True") +
                Attribute("Stream.Multicast", "True") + Attribute("Stream.RTSPOverHTTP", "True") + Attribute("Stream.RTPOverRTSPOverTCP", "True") + "</channel>")) + "</category>" +
            "</group>\n" +
            "<group name=\"Recording\"><category name=\"Support\">" + string.Concat(new[] { 0, 1 }.Select(c =>
                "<channel number=\"" + c + "\">" + Attribute("SearchCalendar", "True") + Attribute("SearchTimeline", "True") + "</channel>")) + "</category></group>\n" +
            "<group name=\"PTZSupport\"><category name=\"Support\"><channel number=\"0\">" +
            Attribute("Continuous.Pan", "True") + Attribute("Continuous.Tilt", "True") + Attribute("Continuous.Zoom", "True") +
            Attribute("Absolute.Pan", "True") + Attribute("Absolute.Tilt", "True") + Attribute("Absolute.Zoom", "True") +
            Attribute("Relative.Pan", "True") + Attribute("Relative.Tilt", "True") + Attribute("Relative.Zoom", "True") +
            Attribute("Query.Pan", "True") + Attribute("Query.Tilt", "True") + Attribute("Query.Zoom", "True") +
            Attribute("Preset", "True") + Attribute("Home", "True") + Attribute("AutoRun", "True") + "</channel></category>" +
            "<category name=\"Limit\"><channel number=\"0\">" + Attribute("MaxPreset", "255") + "</channel></category></group>\n" +
            "<group name=\"Eventsource\"><category name=\"Limit\">" + Attribute("MaxAlarmInput", "2") + "</category></group>\n" +
            "<group name=\"IO\"><category name=\"Support\"/><category name=\"Limit\">" + Attribute("MaxAlarmOutput", "1") + "</category></group>\n" +
            "</attributes>\n";

        private static string Range(string parameter, string type, int min, int max)
        {
            return "<parameter name=\"" + parameter + "\"><dataType><" + type + " min=\"" + min + "\" max=\"" + max + "\"/></dataType></parameter>";
        }

        private static string Entries(string parameter, string kind, params string[] values)
        {
            return "<parameter name=\"" + parameter + "\"><dataType><" + kind + ">" + string.Concat(values.Select(v => "<entry value=\"" + v + "\"/>")) + "</" + kind + "></dataType></parameter>";
        }

        private static readonly string CgisXml =
            "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<cgis>\n" +
            "<cgi name=\"media\">" +
            "<submenu name=\"videoprofile\"><action name=\"add/update\">" +
            Entries("Resolution", "enum", "1920x1080", "1280x720", "640x480") + Range("FrameRate", "int", 1, 30) + Range("Bitrate", "int", 512, 8192) +
            Range("CompressionLevel", "int", 1, 20) + Range("H264.GOVLength", "int", 1, 60) + Entries("H264.BitrateControlType", "enum", "CBR", "VBR") +
            Entries("AudioInputEnable", "enum", "True", "False") +
            "</action></submenu>" +
            "<submenu name=\"audiooutput\"><action name=\"view\">" + Entries("DecodingType", "enum", "G711") + "</action></submenu>" +
            "</cgi>\n" +
            "<cgi name=\"ptzcontrol\">" +
            "<submenu name=\"absolute\"><action name=\"control\">" + Range("Pan", "float", 0, 360) + Range("Tilt", "float", -90, 90) + Range("Zoom", "float", 1, 32) + "</action></submenu>" +
            "<submenu name=\"relative\"><action name=\"control\">" + Range("Pan", "float", -360, 360) + Range("Tilt", "float", -180, 180) + Range("Zoom", "float", -32, 32) + "</action></submenu>" +
            "<submenu name=\"preset\"><action name=\"control\">" + Range("Preset", "int", 1, 255) + "</action></submenu>" +
            "</cgi>\n" +
            "<cgi name=\"ptzconfig\"><submenu name=\"autorun\"><action name=\"set\">" +
            Entries("Mode", "enum", "Off", "Home") + Entries("ActivationTime", "enum", "10", "30", "60") +
            "</action></submenu></cgi>\n" +
            "<cgi name=\"image\"><submenu name=\"camera\"><action name=\"set\">" +
            Entries("IrisMode", "enum", "Auto", "Manual") + Entries("IrisFno", "enum", "F1.6", "F2.0", "F2.8", "F4.0") +
            "</action></submenu></cgi>\n" +
            "<cgi name=\"eventstatus\"><submenu name=\"eventstatus\"><action name=\"monitor\">" +
            Entries("Channel.#.EventType", "csv", "MotionDetection", "Tampering") + Entries("AlarmInput", "csv", "1", "2") +
            "</action></submenu></cgi>\n" +
            "</cgis>\n";
    }
}
