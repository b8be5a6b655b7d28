// Stands in for a Divar 700 recorder's HTTP command line (driver 003_BoschDivar700UnitDriver with
// 002_GalbeTro): not the vendor's firmware, only the cli.cgi?cmd=... requests the driver's jobs send,
// on 127.0.0.1.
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
    /// Devices BoschDivarDvr PORT: answers GET /cli.cgi?cmd=NAME&amp;... with "returnCode=1&amp;..."
    /// (or "returnCode=0&amp;errorText=..."). MR-MODEL-NUMBER needs no session; the password of
    /// MR-REMOTE-VALIDATE-LOGIN arrives with each character XOR-ed with 90 (the recorder's
    /// protocol) and a wrong one gives loginResult=1; every other command needs the sessionID the
    /// login gave. MS-LIVE-LIST and MS-PLAYBACK-LIST answer "returnCode=1&amp;jobId=N\r\n" and keep the
    /// response open, sending 10 frames a second for each camera of the job's inputMap (set by
    /// MS-LIVE-PARMS / MS-PLAYBACK-PARMS) until MS-LIST-CANCEL; each frame is a 24-byte header
    /// ("IXDL", camera, flags, size, reserved, 90 kHz time since 1601) and an H.264 access unit.
    /// MS-TIMELINE-LIST answers the job line and then 4 bytes per granularity slot, bit 0 set where
    /// the recorder holds video. CONFIG reads (a name alone) and sets (name=value) its settings.
    /// </summary>
    public sealed class BoschDivarDvr : IDevice
    {
        private const int FrameHeaderSize = 24;
        private static readonly DateTime Epoch1601 = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly object m_lock = new object();
        private readonly HashSet<string> m_sessions = new HashSet<string>();
        private readonly List<string> m_requests = new List<string>();
        private readonly Dictionary<string, string> m_settings = new Dictionary<string, string>();
        private readonly Dictionary<int, Job> m_jobs = new Dictionary<int, Job>();
        private readonly Dictionary<int, string> m_ptz = new Dictionary<int, string>();
        private int m_nextJob = 100;
        private int m_nextSession = 4711;
        private TcpListener m_listener;

        public BoschDivarDvr()
        {
            RecordingStart = DateTime.UtcNow.AddHours(-2);
            GapStart = DateTime.UtcNow.AddMinutes(-60);
            GapEnd = DateTime.UtcNow.AddMinutes(-50);
            for (int i = 0; i < 16; i++)
            {
                m_settings[$"Device.VideoInput({i}).IsConnected"] = i < ConnectedCameras ? "True" : "False";
                m_settings[$"Device.VideoInput({i}).IsControllable"] = i == 0 || i == 2 ? "True" : "False";
            }
        }

        public string UserName { get; set; } = "admin";
        public string Password { get; set; } = "divar";
        public string MacAddress { get; set; } = "00:04:63:70:07:00";
        public string Model { get; set; } = "DHR-754-16A";
        public int NumCameras { get; set; } = 8;
        public int ConnectedCameras { get; } = 4;
        /// <summary>One flag per input: 1 PAL, 2 NTSC.</summary>
        public string VideoModes { get; set; } = "1,1,2,2,2,2,2,2";
        /// <summary>Bit n set: input n has lost its video signal.</summary>
        public uint VideoLossMap { get; set; }
        public DateTime RecordingStart { get; set; }
        /// <summary>The recorder holds no video from GapStart to GapEnd.</summary>
        public DateTime GapStart { get; set; }
        public DateTime GapEnd { get; set; }
        public int Reboots { get; private set; }

        public int Port { get; private set; }

        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        public string[] OpenSessions
        {
            get { lock (m_lock) { return m_sessions.ToArray(); } }
        }

        /// <summary>The inputMap of each job still open (live or playback).</summary>
        public Dictionary<int, uint> OpenJobs
        {
            get { lock (m_lock) { return m_jobs.Where(j => !j.Value.Cancelled).ToDictionary(j => j.Key, j => j.Value.InputMap); } }
        }

        /// <summary>Frames sent on every stream so far.</summary>
        public int FramesSent;

        /// <summary>The last VARSPEED-PTZ or PREPOS/AUX arguments per camera ("functionCode=..&amp;...").</summary>
        public string Ptz(int camera)
        {
            lock (m_lock) { return m_ptz.TryGetValue(camera, out var value) ? value : null; }
        }

        public string Setting(string name)
        {
            lock (m_lock) { return m_settings.TryGetValue(name, out var value) ? value : null; }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "BoschDivarDvr" }.Start();
        }

        public void Dispose()
        {
            m_listener?.Stop();
            lock (m_lock)
            {
                foreach (var job in m_jobs.Values)
                {
                    job.Cancelled = true;
                }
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
                new Thread(() => Serve(client)) { IsBackground = true, Name = "BoschDivarDvr request" }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var requestLine = ReadLine(stream);
                    string header;
                    while (!string.IsNullOrEmpty(header = ReadLine(stream)))
                    {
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
                    Handle(stream, target);
                }
                catch (IOException)
                {
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int c;
            while ((c = stream.ReadByte()) != -1 && c != '\n')
            {
                if (c != '\r')
                {
                    line.Append((char)c);
                }
            }
            return c == -1 && line.Length == 0 ? null : line.ToString();
        }

        private void Handle(NetworkStream stream, string target)
        {
            var q = target.IndexOf('?');
            var path = (q < 0 ? target : target.Substring(0, q)).TrimStart('/');
            // Pairs in order; a name without '=' is a read of that setting.
            var pairs = (q < 0 ? string.Empty : target.Substring(q + 1))
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(kv => kv.Split(new[] { '=' }, 2))
                .Select(kv => new KeyValuePair<string, string>(Uri.UnescapeDataString(kv[0]), kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : null))
                .ToList();
            Func<string, string> get = name => pairs.Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault();
            if (path != "cli.cgi")
            {
                Reply(stream, 404, "returnCode=0&errorText=Not\\20found");
                return;
            }
            var cmd = get("cmd");
            if (cmd == "MR-MODEL-NUMBER")
            {
                Reply(stream, "modelNumber=" + Model);
                return;
            }
            if (cmd == "MR-REMOTE-VALIDATE-LOGIN")
            {
                var password = new string((get("password") ?? string.Empty).Select(ch => (char)(ch ^ 90)).ToArray());
                if (get("userName") == UserName && password == Password)
                {
                    string session;
                    lock (m_lock)
                    {
                        session = (m_nextSession++).ToString(CultureInfo.InvariantCulture);
                        m_sessions.Add(session);
                    }
                    Reply(stream, "loginResult=0&sessionID=" + session);
                }
                else
                {
                    Reply(stream, "loginResult=1&sessionID=0");
                }
                return;
            }
            bool known;
            lock (m_lock)
            {
                known = get("sessionID") != null && m_sessions.Contains(get("sessionID"));
            }
            if (!known)
            {
                Reply(stream, 200, "returnCode=0&errorText=Invalid\\20session");
                return;
            }
            switch (cmd)
            {
                case "MS-REMOTE-LOGOUT":
                    lock (m_lock) { m_sessions.Remove(get("sessionID")); }
                    Reply(stream, string.Empty);
                    break;
                case "MR-NETWORK-MAC":
                    Reply(stream, "macAddress=" + MacAddress);
                    break;
                case "MR-REMOTE-NUM-CAMERAS":
                    Reply(stream, "numCameras=" + NumCameras);
                    break;
                case "MR-VIDEO-SYSTEM-INPUT-MODES":
                    Reply(stream, "videoMode=" + VideoModes);
                    break;
                case "MR-VIDEOLOSS-STATUS":
                    Reply(stream, "videolossAlarmMap=" + VideoLossMap);
                    break;
                case "MR-REMOTE-VIDEO-INTERVAL":
                    Reply(stream, "startTime=" + RecordingStart.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture)
                        + "&endTime=" + DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
                    break;
                case "CONFIG":
                    var answers = new List<string>();
                    lock (m_lock)
                    {
                        foreach (var pair in pairs.Where(p => p.Key != "cmd" && p.Key != "sessionID"))
                        {
                            if (pair.Value == null)
                            {
                                answers.Add(pair.Key + "=" + (m_settings.TryGetValue(pair.Key, out var value) ? value : string.Empty));
                            }
                            else
                            {
                                m_settings[pair.Key] = pair.Value;
                            }
                        }
                    }
                    Reply(stream, string.Join("&", answers));
                    break;
                case "VARSPEED-PTZ":
                case "PREPOS":
                case "PREPOS-SET":
                case "AUX-ON":
                case "AUX-OFF":
                    int camera;
                    if (!int.TryParse(get("cameraNumber"), out camera))
                    {
                        Reply(stream, 200, "returnCode=0&errorText=No\\20camera");
                        break;
                    }
                    lock (m_lock)
                    {
                        m_ptz[camera] = cmd + ":" + string.Join("&", pairs.Where(p => p.Key != "cmd" && p.Key != "sessionID" && p.Key != "cameraNumber").Select(p => p.Key + "=" + p.Value));
                    }
                    Reply(stream, string.Empty);
                    break;
                case "RESET-SYSTEM":
                    // The reboot is only counted here: sessions, open jobs and the listener all
                    // stay as they were, while a real recorder restarts and drops its connections
                    // and sessions.
                    lock (m_lock) { Reboots++; }
                    Reply(stream, string.Empty);
                    break;
                case "MS-LIVE-PARMS":
                case "MS-PLAYBACK-PARMS":
                    Job job;
                    lock (m_lock)
                    {
                        m_jobs.TryGetValue(int.Parse(get("jobId") ?? "0", CultureInfo.InvariantCulture), out job);
                        if (job != null)
                        {
                            job.InputMap = uint.Parse(get("inputMap") ?? "0", CultureInfo.InvariantCulture);
                            if (cmd == "MS-PLAYBACK-PARMS")
                            {
                                job.Reverse = get("reverse") == "1";
                                job.Position = DateTime.ParseExact(get("startTime"), "yyyy-MM-ddTHH:mm:ss:fff", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
                            }
                        }
                    }
                    Reply(stream, 200, job == null ? "returnCode=0&errorText=No\\20such\\20job" : "returnCode=1");
                    break;
                case "MS-LIST-CANCEL":
                    lock (m_lock)
                    {
                        if (m_jobs.TryGetValue(int.Parse(get("jobId") ?? "0", CultureInfo.InvariantCulture), out job))
                        {
                            job.Cancelled = true;
                            m_jobs.Remove(job.Id);
                        }
                    }
                    Reply(stream, string.Empty);
                    break;
                case "MS-LIVE-LIST":
                case "MS-PLAYBACK-LIST":
                    Stream(stream, NewJob(cmd == "MS-LIVE-LIST"));
                    break;
                case "MS-TIMELINE-LIST":
                    Timeline(stream, NewJob(false), get);
                    break;
                default:
                    Reply(stream, 200, "returnCode=0&errorText=Unknown\\20command");
                    break;
            }
        }

        private Job NewJob(bool live)
        {
            lock (m_lock)
            {
                var job = new Job { Id = m_nextJob++, Live = live };
                m_jobs[job.Id] = job;
                return job;
            }
        }

        private static void Reply(Stream stream, string body)
        {
            Reply(stream, 200, body.Length == 0 ? "returnCode=1" : "returnCode=1&" + body);
        }

        private static void Reply(Stream stream, int status, string body)
        {
            var bytes = Encoding.ASCII.GetBytes(body);
            var head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: text/plain\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                status, status == 200 ? "OK" : "Not Found", bytes.Length);
            Write(stream, Encoding.ASCII.GetBytes(head));
            Write(stream, bytes);
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
            stream.Flush();
        }

        private static void StartLongReply(Stream stream, Job job)
        {
            Write(stream, Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nConnection: close\r\n\r\n"));
            Write(stream, Encoding.ASCII.GetBytes("returnCode=1&jobId=" + job.Id + "\r\n"));
        }

        /// <summary>
        /// Live: frames carry the time they are sent. Playback: frames start at the position
        /// MS-PLAYBACK-PARMS gave and step 100 ms (backwards when reverse=1).
        /// </summary>
        private void Stream(Stream stream, Job job)
        {
            StartLongReply(stream, job);
            while (!job.Cancelled)
            {
                Thread.Sleep(100);
                uint map;
                DateTime time;
                lock (m_lock)
                {
                    map = job.InputMap;
                    if (job.Live)
                    {
                        time = DateTime.UtcNow;
                    }
                    else
                    {
                        time = job.Position;
                        if (map != 0)
                        {
                            job.Position = job.Position.AddMilliseconds(job.Reverse ? -100 : 100);
                        }
                    }
                }
                for (int camera = 0; camera < 32 && !job.Cancelled; camera++)
                {
                    if ((map & (1u << camera)) != 0)
                    {
                        // Every frame carries the same built picture data for a camera, with only
                        // the header time changing, not video captured from a camera as a real
                        // recorder's stream does.
                        Write(stream, Frame(camera, time));
                        Interlocked.Increment(ref FramesSent);
                    }
                }
            }
        }

        private static byte[] Frame(int camera, DateTime time)
        {
            // SPS, PPS and an IDR slice larger than one RTP packet.
            var au = new List<byte>();
            au.AddRange(new byte[] { 0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1E, 0x95, 0xA8, 0x2C, 0x04, 0x9A });
            au.AddRange(new byte[] { 0, 0, 0, 1, 0x68, 0xCE, 0x3C, 0x80 });
            au.AddRange(new byte[] { 0, 0, 0, 1, 0x65 });
            for (int i = 0; i < 2000; i++)
            {
                au.Add((byte)(1 + (i + camera) % 250));
            }
            var frame = new byte[FrameHeaderSize + au.Count];
            Encoding.ASCII.GetBytes("IXDL").CopyTo(frame, 0);
            BitConverter.GetBytes((ushort)camera).CopyTo(frame, 4);
            BitConverter.GetBytes((ushort)1).CopyTo(frame, 6);
            BitConverter.GetBytes(au.Count).CopyTo(frame, 8);
            var ticks = (ulong)((time - Epoch1601).Ticks / 1000 * 9);
            BitConverter.GetBytes(ticks).CopyTo(frame, 16);
            au.CopyTo(frame, FrameHeaderSize);
            if (!BitConverter.IsLittleEndian)
            {
                throw new NotSupportedException("The frame header is little-endian.");
            }
            return frame;
        }

        private void Timeline(Stream stream, Job job, Func<string, string> get)
        {
            var start = DateTime.Parse(get("startTime"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            var end = DateTime.Parse(get("endTime"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            var granularity = Math.Max(1, int.Parse(get("granularity") ?? "1", CultureInfo.InvariantCulture));
            var slots = (int)Math.Ceiling((end - start).TotalSeconds / granularity);
            StartLongReply(stream, job);
            var data = new byte[4 * Math.Max(0, slots)];
            for (int i = 0; i < slots; i++)
            {
                var slotStart = start.AddSeconds((double)i * granularity);
                var slotEnd = slotStart.AddSeconds(granularity);
                bool recorded = slotEnd > RecordingStart && slotStart < DateTime.UtcNow && !(slotStart >= GapStart && slotEnd <= GapEnd);
                data[4 * i] = (byte)(recorded ? 1 : 0);
            }
            for (int offset = 0; offset < data.Length && !job.Cancelled; offset += 4096)
            {
                stream.Write(data, offset, Math.Min(4096, data.Length - offset));
            }
            stream.Flush();
            lock (m_lock) { m_jobs.Remove(job.Id); }
        }

        private sealed class Job
        {
            public int Id;
            public bool Live;
            public volatile bool Cancelled;
            public uint InputMap;
            public bool Reverse;
            public DateTime Position;
        }
    }
}
