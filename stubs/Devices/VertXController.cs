// Stands in for a VertX door controller (extension 038 through its communication client,
// common/Lantedor.AccessControl.Extensions.HID.VertX): not the vendor's firmware, only its command
// channel, file system, alarms and discovery, answered from a small state of its own on 127.0.0.1.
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
    /// Devices VertXController CONTROLPORT [DISCOVERYPORT [WEBPORT]] (the controller's are 4050, 4070 and 443).
    /// Control channel (TCP), one request line at a time, each answered with "OK length" and that
    /// many bytes or "ERR reason": LOGIN user password (admin/vertx; the answer is its MAC), GET
    /// path, PUT path length + bytes, DEL path, PING, REBOOT (answers, then drops the connection),
    /// VX message (a controller message "CODE;LENGTH;fields;" whose LENGTH is the whole message's,
    /// answered in the same form: 0079 device info, 0019 set time, 0095 input states, 0060 event
    /// handler installed, 0012 restart of the critical tasks, 0006 EEPROM read, 9990 door unlock,
    /// other known codes acknowledged), SIM INPUT n 0|1 (a door input changes, as a person at the
    /// door would make it). Every alarm ("1060;sequence;...") is pushed to the logged-in sessions
    /// as "ALARM length" + text, and kept in its log; one raised while no session is logged in
    /// waits for message 0061, which sends the waiting ones. Discovery (UDP): any datagram gets the
    /// device-info message back. Web setup (HTTP, basic login admin/vertx): /setup/config reads
    /// ("key=value" lines) and, posted to, changes its settings; /setup/addunconfigured.
    /// The controller holds one interface board (message 0066 on chain 0: "V100,1,8,4,2": 8
    /// inputs, 4 outputs, 2 readers), its identity and configuration files, and takes 0090 (output:
    /// target;function;state, 1 pulse for state seconds, 2 on, 3 off), 0041 (logical input:
    /// number;0|1) and 0005 (EEPROM write: interface;2;address;value).
    /// </summary>
    public sealed class VertXController : IDevice
    {
        public const string UserName = "admin";
        public const string Password = "vertx";
        public const string Mac = "00:06:8E:40:50:01";
        private const string Model = "V1000";
        private const string Firmware = "3.3.1.1168";

        private readonly object m_lock = new object();
        private readonly Dictionary<string, byte[]> m_files = new Dictionary<string, byte[]>();
        private readonly List<Session> m_sessions = new List<Session>();
        private readonly List<string> m_log = new List<string>();
        // Two doors: door n has its contact on input n, its exit request on input n + 2 and its
        // strike on output n.
        private readonly bool[] m_inputs = new bool[8];
        private readonly bool[] m_outputs = new bool[4];
        private readonly Dictionary<ushort, ulong> m_eeprom = new Dictionary<ushort, ulong> { { 0x0022, 0xC800580200000000 }, { 0x7E00, 0x0100000000000000 } };
        private readonly HashSet<uint> m_logicalInputs = new HashSet<uint>();
        private readonly List<string> m_waitingAlarms = new List<string>();
        private readonly Dictionary<string, string> m_webConfig = new Dictionary<string, string>
        {
            { "IPAddr", "" }, { "Subnet", "255.255.255.0" }, { "Gateway", "0.0.0.0" }, { "VertXAddr", "Static" },
            { "EncKey", "" }, { "ServerIP", "" }, { "EncComms", "No" }, { "Telnet", "no" }, { "Ftp", "no" }, { "Ssh", "no" }, { "Http", "yes" },
        };
        private HttpListener m_web;
        private TimeSpan m_clockOffset;
        private int m_sequence;
        private TcpListener m_listener;
        private UdpClient m_discovery;
        private IPAddress m_address;
        private bool m_disposed;

        /// <summary>The messages the controller has answered ("0079;...") and the alarms it raised, oldest first.</summary>
        public IList<string> Log
        {
            get { lock (m_lock) return m_log.ToList(); }
        }

        public IDictionary<string, byte[]> Files
        {
            get { lock (m_lock) return new Dictionary<string, byte[]>(m_files); }
        }

        public bool Output(int output)
        {
            lock (m_lock) return m_outputs[output - 1];
        }

        /// <summary>The logical inputs of the IO linker that are set (maintenance modes).</summary>
        public ISet<uint> LogicalInputs
        {
            get { lock (m_lock) return new HashSet<uint>(m_logicalInputs); }
        }

        public IDictionary<string, string> WebConfig
        {
            get { lock (m_lock) return new Dictionary<string, string>(m_webConfig); }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_address = address;
            lock (m_lock)
            {
                m_webConfig["IPAddr"] = address.ToString();
                m_files["/mnt/flash/config/InternalId"] = Encoding.ASCII.GetBytes("Model=" + Model + "\nFirmware=" + Firmware + "\n");
                m_files["/mnt/flash/config/CfgFile.ini"] = Encoding.ASCII.GetBytes("IdentDB=/mnt/data/config/IdentDB\nAccessDB=/mnt/data/config/AccessDB\n");
                m_files["/mnt/flash/TaskConfig/CommHosts"] = Encoding.ASCII.GetBytes("Host1=1,5,6,*,*,0.0.0.0,1,*,\n");
                m_files["/mnt/flash/TaskConfig/CommCfg"] = Encoding.ASCII.GetBytes("Encrypted=0\n");
                m_files["/var/log/messages"] = Encoding.ASCII.GetBytes("controller started\n");
            }
            if (ports.Length > 2)
            {
                m_web = new HttpListener();
                m_web.Prefixes.Add("http://" + address + ":" + ports[2] + "/setup/");
                m_web.Start();
                new Thread(ServeWeb) { IsBackground = true, Name = "VertXController web" }.Start();
            }
            m_listener = new TcpListener(address, ports[0]);
            m_listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "VertXController" }.Start();
            if (ports.Length > 1)
            {
                m_discovery = new UdpClient(new IPEndPoint(address, ports[1]));
                new Thread(AnswerDiscovery) { IsBackground = true, Name = "VertXController discovery" }.Start();
            }
        }

        /// <summary>A door input changes: the controller raises its IO alarm (event 1000 + input).</summary>
        public void SetInput(int input, bool active)
        {
            lock (m_lock)
            {
                if (m_inputs[input - 1] == active)
                    return;
                m_inputs[input - 1] = active;
            }
            RaiseAlarm("19;20;6;2;200;" + AlarmTime() + ";0;0;" + (1000 + input) + ";" + (active ? 1 : 0));
        }

        public void Dispose()
        {
            m_disposed = true;
            m_listener?.Stop();
            m_discovery?.Close();
            if (m_web != null && m_web.IsListening)
                m_web.Close();
            lock (m_lock)
            {
                foreach (var session in m_sessions)
                    session.Client.Close();
                m_sessions.Clear();
            }
        }

        private void Accept()
        {
            while (!m_disposed)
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
                new Thread(() => Serve(new Session(client))) { IsBackground = true }.Start();
            }
        }

        private void Serve(Session session)
        {
            try
            {
                using (session.Client)
                {
                    string line;
                    while ((line = ReadLine(session.Stream)) != null)
                    {
                        var words = line.Split(' ');
                        switch (words[0])
                        {
                            case "LOGIN":
                                if (words.Length == 3 && words[1] == UserName && words[2] == Password)
                                {
                                    lock (m_lock)
                                        m_sessions.Add(session);
                                    session.Send("OK", Encoding.ASCII.GetBytes(Mac));
                                }
                                else
                                    session.Send("ERR Authentication failed for " + (words.Length > 1 ? words[1] : ""), null);
                                break;
                            case "SIM":
                                if (words.Length == 4 && words[1] == "INPUT")
                                {
                                    SetInput(int.Parse(words[2]), words[3] == "1");
                                    session.Send("OK", new byte[0]);
                                }
                                else
                                    session.Send("ERR Unknown simulation", null);
                                break;
                            default:
                                if (!IsLoggedIn(session))
                                    session.Send("ERR Not logged in", null);
                                else if (!Answer(session, words, line))
                                    return;
                                break;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // The peer went away.
            }
            finally
            {
                lock (m_lock)
                    m_sessions.Remove(session);
            }
        }

        /// <summary>Answers one request of a logged-in session; false when the connection is to end.</summary>
        private bool Answer(Session session, string[] words, string line)
        {
            switch (words[0])
            {
                case "PING":
                    session.Send("OK", new byte[0]);
                    return true;
                case "GET":
                    byte[] content;
                    lock (m_lock)
                        m_files.TryGetValue(words[1], out content);
                    session.Send(content == null ? "ERR No such file " + words[1] : "OK", content);
                    return true;
                case "PUT":
                    var bytes = ReadExactly(session.Stream, int.Parse(words[2]));
                    lock (m_lock)
                        m_files[words[1]] = bytes;
                    session.Send("OK", new byte[0]);
                    return true;
                case "DEL":
                    bool removed;
                    lock (m_lock)
                        removed = m_files.Remove(words[1]);
                    session.Send(removed ? "OK" : "ERR No such file " + words[1], removed ? new byte[0] : null);
                    return true;
                case "REBOOT":
                    session.Send("OK", new byte[0]);
                    return false;
                case "VX":
                    var message = line.Substring(3);
                    lock (m_lock)
                        m_log.Add(message);
                    session.Send("OK", Encoding.ASCII.GetBytes(AnswerMessage(message)));
                    return true;
                default:
                    session.Send("ERR Unknown request " + words[0], null);
                    return true;
            }
        }

        /// <summary>The answer to a controller message, "1" + its code and the fields.</summary>
        private string AnswerMessage(string message)
        {
            var fields = message.Split(';');
            int length;
            if (fields.Length < 3 || !int.TryParse(fields[1], out length) || length != message.Length)
                return Reply("0000", "-1;");
            var code = fields[0];
            switch (code)
            {
                case "0079":
                    return DeviceInfo();
                case "0019":
                    // Fields: month;day;year;hour;minute;second (UTC).
                    var set = new DateTime(int.Parse(fields[4]), int.Parse(fields[2]), int.Parse(fields[3]),
                        int.Parse(fields[5]), int.Parse(fields[6]), int.Parse(fields[7]), DateTimeKind.Utc);
                    lock (m_lock)
                        m_clockOffset = set - DateTime.UtcNow;
                    return Reply(code, "0;" + Now().ToString("MM;dd;yyyy;HH;mm;ss;", CultureInfo.InvariantCulture));
                case "0095":
                    lock (m_lock)
                        return Reply(code, "0;0;" + string.Concat(m_inputs.Take(6).Select(i => i ? "01 " : "00 ")) + ";");
                case "0006":
                    // Fields: 0;2;address;8;d; - eight bytes read at the address.
                    ulong value;
                    lock (m_lock)
                        m_eeprom.TryGetValue(ushort.Parse(fields[4], NumberStyles.HexNumber), out value);
                    return Reply(code, "00;" + value.ToString("X16") + ";");
                case "0060":
                    return Reply("0062", "-1206;");
                case "0066":
                    // Fields: chain; - one board on chain 0.
                    return Reply(code, fields[2] == "0" ? "0;V100,1,8,4,2;" : "0;;");
                case "0090":
                    // Fields: target;function;state.
                    var target = int.Parse(fields[2]);
                    var function = int.Parse(fields[3]);
                    var state = int.Parse(fields[4]);
                    if (target < 1 || target > m_outputs.Length || function < 1 || function > 3)
                        return Reply(code, "-1;");
                    bool before;
                    lock (m_lock)
                        before = m_outputs[target - 1];
                    if (function == 1)
                    {
                        SetOutput(target, true);
                        new Timer(_ => SetOutput(target, false), null, Math.Max(state, 1) * 1000, Timeout.Infinite);
                        return Reply(code, "1;");
                    }
                    SetOutput(target, function == 2);
                    return Reply(code, before == (function == 2) ? "2;" : "1;");
                case "0041":
                    // Fields: logical input;0|1.
                    lock (m_lock)
                    {
                        if (fields[3] == "1")
                            m_logicalInputs.Add(uint.Parse(fields[2]));
                        else
                            m_logicalInputs.Remove(uint.Parse(fields[2]));
                    }
                    return Reply(code, "0;");
                case "0005":
                    // Fields: interface;2;address;value.
                    lock (m_lock)
                        m_eeprom[ushort.Parse(fields[4], NumberStyles.HexNumber)] = ulong.Parse(fields[5], NumberStyles.HexNumber) << 48;
                    return Reply(code, "0;");
                case "0061":
                    List<string> waiting;
                    lock (m_lock)
                    {
                        waiting = m_waitingAlarms.ToList();
                        m_waitingAlarms.Clear();
                    }
                    new Thread(() => waiting.ForEach(a => Push(a))) { IsBackground = true }.Start();
                    return Reply(code, "0;");
                case "0012":
                    var reply = Reply(code, "0;");
                    foreach (var task in new[] { 3, 4, 5, 6, 2, 9, 1, 7, 98 })
                        RaiseAlarm("10;20;" + task + ";1;200;" + AlarmTime() + ";" + Firmware);
                    return reply;
                case "9990":
                    // Fields: door;seconds; - the strike is energised for that long.
                    var door = int.Parse(fields[2]);
                    var seconds = fields.Length > 3 && fields[3].Length > 0 ? int.Parse(fields[3]) : 5;
                    SetOutput(door, true);
                    new Timer(_ => SetOutput(door, false), null, seconds * 1000, Timeout.Infinite);
                    return "";
                case "0007":
                case "0014":
                case "0018":
                case "0088":
                case "0094":
                case "0107":
                case "0108":
                    return Reply(code, "0;");
                default:
                    return "";
            }
        }

        private void SetOutput(int output, bool active)
        {
            lock (m_lock)
            {
                if (m_outputs[output - 1] == active)
                    return;
                m_outputs[output - 1] = active;
            }
            RaiseAlarm("19;20;7;2;200;" + AlarmTime() + ";0;0;" + (2000 + output) + ";" + (active ? 1 : 0));
        }

        private string DeviceInfo()
        {
            var ip = m_address.ToString();
            return Reply("0079", Mac + ";" + ip + ";" + ip + ";1;" + Model + ";" + Firmware + ";04/14/2014;");
        }

        /// <summary>"1" + the code's last three digits, the whole length in four digits, then the fields.</summary>
        private static string Reply(string code, string payload)
        {
            return "1" + code.Substring(1) + ";" + (10 + payload.Length).ToString("D4") + ";" + payload;
        }

        private DateTime Now()
        {
            lock (m_lock)
                return DateTime.UtcNow + m_clockOffset;
        }

        private string AlarmTime()
        {
            return Now().ToString("HH:mm:ss 'UTC' MM'/'dd'/'yyyy", CultureInfo.InvariantCulture) + ";" + Mac;
        }

        private void RaiseAlarm(string fields)
        {
            List<Session> sessions;
            string alarm;
            lock (m_lock)
            {
                alarm = "1060;" + (++m_sequence).ToString("D6") + ";" + fields;
                m_log.Add(alarm);
                if (m_sessions.Count == 0)
                {
                    m_waitingAlarms.Add(alarm);
                    return;
                }
            }
            Push(alarm);
        }

        private void Push(string alarm)
        {
            List<Session> sessions;
            lock (m_lock)
                sessions = m_sessions.ToList();
            foreach (var session in sessions)
            {
                try
                {
                    session.Send("ALARM", Encoding.ASCII.GetBytes(alarm));
                }
                catch (Exception)
                {
                    // That session is going away.
                }
            }
        }

        private void ServeWeb()
        {
            while (!m_disposed)
            {
                HttpListenerContext context;
                try
                {
                    context = m_web.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The login is checked here: Mono's listener, answering the Basic challenge itself,
                // can lose the request that follows it (its GetContext never returns).
                var authorization = context.Request.Headers["Authorization"] ?? string.Empty;
                var login = authorization.StartsWith("Basic ") ? Encoding.ASCII.GetString(Convert.FromBase64String(authorization.Substring(6))) : null;
                var response = context.Response;
                string body = null;
                if (login != UserName + ":" + Password)
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"VertX\"");
                }
                else if (context.Request.Url.AbsolutePath == "/setup/config")
                {
                    lock (m_lock)
                    {
                        if (context.Request.HttpMethod == "POST")
                        {
                            var posted = new StreamReader(context.Request.InputStream).ReadToEnd();
                            foreach (var pair in posted.Split('\n').Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                                m_webConfig[pair[0].Trim()] = pair[1].Trim();
                        }
                        body = string.Join("\n", m_webConfig.Select(p => p.Key + "=" + p.Value)) + "\n";
                    }
                }
                else if (context.Request.Url.AbsolutePath == "/setup/addunconfigured")
                    body = "OK\n";
                else
                    response.StatusCode = 404;
                var bytes = Encoding.ASCII.GetBytes(body ?? string.Empty);
                response.KeepAlive = false;
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
                response.Close();
            }
        }

        private bool IsLoggedIn(Session session)
        {
            lock (m_lock)
                return m_sessions.Contains(session);
        }

        private void AnswerDiscovery()
        {
            while (!m_disposed)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    m_discovery.Receive(ref from);
                    var answer = Encoding.ASCII.GetBytes(DeviceInfo());
                    m_discovery.Send(answer, answer.Length, from);
                }
                catch (Exception)
                {
                    if (m_disposed)
                        return;
                }
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new MemoryStream();
            while (true)
            {
                var b = stream.ReadByte();
                if (b < 0)
                    return null;
                if (b == '\n')
                    return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
                line.WriteByte((byte)b);
            }
        }

        private static byte[] ReadExactly(Stream stream, int count)
        {
            var buffer = new byte[count];
            var read = 0;
            while (read < count)
            {
                var n = stream.Read(buffer, read, count - read);
                if (n == 0)
                    throw new IOException("closed");
                read += n;
            }
            return buffer;
        }

        private sealed class Session
        {
            public Session(TcpClient client)
            {
                Client = client;
                Stream = client.GetStream();
            }

            public TcpClient Client { get; private set; }
            public Stream Stream { get; private set; }

            /// <summary>Writes one answer or push whole, so that alarms never cut into an answer.</summary>
            public void Send(string header, byte[] body)
            {
                var frame = new MemoryStream();
                var head = Encoding.UTF8.GetBytes((body == null ? header : header + " " + body.Length) + "\n");
                frame.Write(head, 0, head.Length);
                if (body != null)
                    frame.Write(body, 0, body.Length);
                lock (this)
                    Stream.Write(frame.ToArray(), 0, (int)frame.Length);
            }
        }
    }
}
