// Stands in for a Siqura ("BratetraDalvofen") encoder (driver 010_JalroTo): not the vendor's
// firmware, only what the driver's jobs send, on 127.0.0.1.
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
    /// Devices JalroToEncoder PORT [SERIALPORT [TSPORT...]]:
    /// - TCP PORT: the H.264 units' web page "/" (HTTP Basic, 401 otherwise), naming the encoder's
    ///   MPEG-4/H.264 video;
    /// - UDP PORT: MxIp GET and SET/GET of its variables (MAC, model name, UART settings, each video
    ///   transmitter's three destination slots). The driver listens for the replies on the same
    ///   port number on every address, so the replies go to that port through ReplyAddress
    ///   (127.0.0.2), the one loopback address that is not the stand-in's own;
    /// - UDP SERIALPORT (52010, the driver's default): serial data, kept as received;
    /// - each video transmitter sends MPEG-2 video in MPEG-TS (a 32-byte header and seven 188-byte
    ///   TS packets a datagram) to the destination of slot 3 (127.0.0.1:TSPORT; a free port when
    ///   none is given) 25 times a second.
    /// </summary>
    public sealed class JalroToEncoder : IDevice
    {
        public const byte GroupInfo = 0x01, GroupMac = 0x09, GroupUart = 0x0D;
        public const byte VarMac = 0x01, VarModel = 0x03, VarBitRate = 0x12, VarWordLength = 0x13, VarStopBit = 0x14;
        private static readonly int[] BaudRates = { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };

        private readonly object m_lock = new object();
        private readonly Dictionary<int, string> m_variables = new Dictionary<int, string>();
        private readonly List<byte[]> m_mxIpRequests = new List<byte[]>();
        private readonly List<byte[]> m_serialData = new List<byte[]>();
        private readonly List<string> m_pages = new List<string>();
        private TcpListener m_http;
        private UdpClient m_mxIp;
        private UdpClient m_serial;
        private UdpClient m_sender;
        private Timer m_streamTimer;
        private int m_frame;
        private volatile bool m_stopped;

        /// <summary>"C-23e" (three transmitters, groups 0x0A-0x0C) or "C-20e" (one, group 0x0B).</summary>
        public string Model { get; set; } = "C-23e";
        public string MacAddress { get; set; } = "02:00:5A:10:00:23";
        public string UserName { get; set; } = "admin";
        public string Password { get; set; } = "admin";
        public IPAddress ReplyAddress { get; set; } = IPAddress.Parse("127.0.0.2");

        public int Port { get; private set; }
        public int SerialPort { get; private set; }

        /// <summary>The MPEG-TS destination port of each video transmitter (slot 3).</summary>
        public int[] TransportStreamPorts { get; private set; }

        public byte[][] MxIpRequests { get { lock (m_lock) { return m_mxIpRequests.ToArray(); } } }
        public byte[][] SerialData { get { lock (m_lock) { return m_serialData.ToArray(); } } }
        public string[] Pages { get { lock (m_lock) { return m_pages.ToArray(); } } }

        /// <summary>An MxIp variable as the unit holds it (null when it has none).</summary>
        public string Variable(byte group, byte var)
        {
            lock (m_lock)
            {
                string value;
                return m_variables.TryGetValue(group << 8 | var, out value) ? value : null;
            }
        }

        private byte[] TransmitterGroups
        {
            get { return Model.StartsWith("C-20", StringComparison.OrdinalIgnoreCase) ? new byte[] { 0x0B } : new byte[] { 0x0A, 0x0B, 0x0C }; }
        }

        public void Start(IPAddress address, int[] ports)
        {
            var groups = TransmitterGroups;
            m_http = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_http.Start();
            Port = ((IPEndPoint)m_http.LocalEndpoint).Port;
            m_mxIp = Bind(address, Port);
            SerialPort = ports.Length > 1 ? ports[1] : 52010;
            m_serial = Bind(address, SerialPort);
            TransportStreamPorts = groups.Select((g, i) => ports.Length > 2 + i ? ports[2 + i] : FreeUdpPort(address)).ToArray();

            m_variables[GroupInfo << 8 | VarModel] = Model;
            m_variables[GroupMac << 8 | VarMac] = MacAddress;
            m_variables[GroupUart << 8 | VarBitRate] = "9600";
            m_variables[GroupUart << 8 | VarWordLength] = "8";
            m_variables[GroupUart << 8 | VarStopBit] = "1";
            for (int i = 0; i < groups.Length; i++)
            {
                // Destination slots 1, 2 and 3: address variable, port variable.
                m_variables[groups[i] << 8 | 0x02] = "0.0.0.0";
                m_variables[groups[i] << 8 | 0x03] = "0";
                m_variables[groups[i] << 8 | 0x07] = "0.0.0.0";
                m_variables[groups[i] << 8 | 0x08] = "0";
                m_variables[groups[i] << 8 | 0x0C] = address.ToString();
                m_variables[groups[i] << 8 | 0x0D] = TransportStreamPorts[i].ToString();
            }

            m_sender = new UdpClient(new IPEndPoint(address, 0));
            new Thread(AcceptHttp) { IsBackground = true, Name = "JalroToEncoder HTTP" }.Start();
            new Thread(ServeMxIp) { IsBackground = true, Name = "JalroToEncoder MxIp" }.Start();
            new Thread(ServeSerial) { IsBackground = true, Name = "JalroToEncoder serial" }.Start();
            m_streamTimer = new Timer(_ => SendFrames(), null, 0, 40);
        }

        public void Dispose()
        {
            m_stopped = true;
            m_streamTimer?.Dispose();
            m_http?.Stop();
            m_mxIp?.Close();
            m_serial?.Close();
            m_sender?.Close();
        }

        private static UdpClient Bind(IPAddress address, int port)
        {
            var client = new UdpClient { ExclusiveAddressUse = false };
            client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            client.Client.Bind(new IPEndPoint(address, port));
            return client;
        }

        private static int FreeUdpPort(IPAddress address)
        {
            using (var probe = new UdpClient(new IPEndPoint(address, 0)))
            {
                return ((IPEndPoint)probe.Client.LocalEndPoint).Port;
            }
        }

        // ---- MxIp ----

        private void ServeMxIp()
        {
            while (!m_stopped)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var request = m_mxIp.Receive(ref from);
                    var reply = Answer(request);
                    if (reply != null)
                    {
                        m_mxIp.Send(reply, reply.Length, new IPEndPoint(ReplyAddress, Port));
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

        /// <summary>
        /// Request: version, manager, agent, frame count, request id (4), sequence, address type,
        /// reserved, checksum, then group, variable, action (2 get, 3 set and get), length, data.
        /// The reply repeats the first 15 bytes and gives the variable's value as text.
        /// </summary>
        private byte[] Answer(byte[] request)
        {
            // Only the version byte and the length are checked; the checksum byte is neither
            // verified nor recomputed, and the reply copies it unchanged along with the rest of
            // the first 15 bytes.
            if (request.Length < 16 || request[0] != 0x11)
            {
                return null;
            }
            byte group = request[12], var = request[13], action = request[14];
            string value;
            lock (m_lock)
            {
                m_mxIpRequests.Add(request);
                int key = group << 8 | var;
                if (!m_variables.ContainsKey(key))
                {
                    // A variable the unit does not hold gets no reply at all.
                    return null;
                }
                if (action == 3)
                {
                    var text = Encoding.ASCII.GetString(request, 16, Math.Min(request[15], request.Length - 16));
                    // Only the UART variables can change here; a SET of any other one, the video
                    // destination slots included, leaves it as it is, and the reply carries the
                    // old value.
                    if (Accepts(group, var, text))
                    {
                        m_variables[key] = text;
                    }
                }
                value = m_variables[key];
            }
            var data = Encoding.ASCII.GetBytes(value);
            var reply = new List<byte>(request.Take(15)) { (byte)data.Length };
            reply.AddRange(data);
            reply.AddRange(new byte[(4 - data.Length % 4) % 4]);
            return reply.ToArray();
        }

        /// <summary>The UART takes the usual baud rates, 7 or 8 data bits and 1 or 2 stop bits.</summary>
        private static bool Accepts(byte group, byte var, string text)
        {
            int number;
            if (group != GroupUart || !int.TryParse(text, out number))
            {
                return false;
            }
            switch (var)
            {
                case VarBitRate: return BaudRates.Contains(number);
                case VarWordLength: return number == 7 || number == 8;
                case VarStopBit: return number == 1 || number == 2;
                default: return false;
            }
        }

        // ---- serial data ----

        private void ServeSerial()
        {
            while (!m_stopped)
            {
                try
                {
                    var from = new IPEndPoint(IPAddress.Any, 0);
                    var data = m_serial.Receive(ref from);
                    lock (m_lock)
                    {
                        m_serialData.Add(data);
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

        // ---- HTTP page of the H.264 units ----

        private void AcceptHttp()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = m_http.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => ServeHttp(client));
            }
        }

        private void ServeHttp(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.ASCII);
                    var requestLine = reader.ReadLine();
                    string authorization = null;
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                        if (header.StartsWith("Authorization:", StringComparison.OrdinalIgnoreCase))
                        {
                            authorization = header.Substring(14).Trim();
                        }
                    }
                    if (requestLine == null)
                    {
                        return;
                    }
                    var expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(UserName + ":" + Password));
                    string head;
                    byte[] body;
                    if (authorization != expected)
                    {
                        body = Encoding.ASCII.GetBytes("<html><body>Unauthorized</body></html>");
                        head = "HTTP/1.1 401 Unauthorized\r\nWWW-Authenticate: Basic realm=\"encoder\"\r\n";
                    }
                    else
                    {
                        lock (m_lock)
                        {
                            // Once authorized, any method and any path get the same page; the path
                            // is only recorded.
                            m_pages.Add(requestLine.Split(' ')[1]);
                        }
                        body = Encoding.ASCII.GetBytes("<html><head><title>Siqura encoder</title></head><body>Video: MPEG-4 / H.264, MAC " + MacAddress + "</body></html>");
                        head = "HTTP/1.1 200 OK\r\n";
                    }
                    head += "Content-Type: text/html\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                    stream.Flush();
                }
                catch (IOException)
                {
                }
            }
        }

        // ---- MPEG-TS of the video transmitters ----

        private void SendFrames()
        {
            if (m_stopped)
            {
                return;
            }
            var groups = TransmitterGroups;
            int frame = Interlocked.Increment(ref m_frame);
            for (int i = 0; i < groups.Length; i++)
            {
                IPAddress address;
                int port;
                lock (m_lock)
                {
                    // Only slot 3 is streamed to; slots 1 and 2 are never used.
                    if (!IPAddress.TryParse(m_variables[groups[i] << 8 | 0x0C], out address) || !int.TryParse(m_variables[groups[i] << 8 | 0x0D], out port) || port == 0)
                    {
                        continue;
                    }
                }
                try
                {
                    foreach (var datagram in Datagrams(frame))
                    {
                        m_sender.Send(datagram, datagram.Length, new IPEndPoint(address, port));
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// One MPEG-2 picture as a PES in program 1 (PMT PID 0x100, video PID 0x101), after the PAT
        /// and PMT, in datagrams of a 32-byte header and seven TS packets (null packets fill the
        /// last).
        /// </summary>
        private static IEnumerable<byte[]> Datagrams(int frame)
        {
            var es = new List<byte>();
            // Sequence header: 352x288, 4:3, 25 fps, then a GOP header and an I picture.
            es.AddRange(new byte[] { 0, 0, 1, 0xB3, 0x16, 0x01, 0x20, 0x23, 0xFF, 0xFF, 0xE0, 0x18 });
            es.AddRange(new byte[] { 0, 0, 1, 0xB8, 0x00, 0x08, 0x00, 0x00 });
            int temporalReference = frame & 0x3FF;
            es.AddRange(new byte[] { 0, 0, 1, 0x00, (byte)(temporalReference >> 2), (byte)((temporalReference & 3) << 6 | 1 << 3), 0xFF, 0xF8 });
            // After the picture header come 500 filler bytes instead of coded slices, so the
            // stream parses as MPEG-2 but holds no picture data.
            es.AddRange(Enumerable.Range(0, 500).Select(i => (byte)(1 + (i + frame) % 250)));
            long pts = frame * 3600L;
            var pes = new List<byte>
            {
                0, 0, 1, 0xE0, 0, 0, 0x80, 0x80, 5,
                (byte)(0x21 | (pts >> 29 & 0x0E)), (byte)(pts >> 22), (byte)(pts >> 14 | 1), (byte)(pts >> 7), (byte)(pts << 1 | 1)
            };
            pes.AddRange(es);

            var packets = new List<byte[]>
            {
                TsPacket(0x000, true, frame, Psi(new byte[] { 0x00, 0xB0, 13, 0, 1, 0xC1, 0, 0, 0, 1, 0xE1, 0x00 })),
                TsPacket(0x100, true, frame, Psi(new byte[] { 0x02, 0xB0, 18, 0, 1, 0xC1, 0, 0, 0xE1, 0x01, 0xF0, 0, 0x02, 0xE1, 0x01, 0xF0, 0 }))
            };
            int perFrame = (pes.Count + 183) / 184;
            for (int offset = 0, n = 0; offset < pes.Count; offset += 184, n++)
            {
                packets.Add(TsPacket(0x101, offset == 0, frame * perFrame + n, pes.Skip(offset).Take(184).ToArray()));
            }
            while (packets.Count % 7 != 0)
            {
                packets.Add(TsPacket(0x1FFF, false, 0, new byte[184]));
            }
            for (int i = 0; i < packets.Count; i += 7)
            {
                // The 32-byte header in front of the TS packets is all zero bytes.
                var datagram = new List<byte>(new byte[32]);
                datagram.AddRange(packets.Skip(i).Take(7).SelectMany(p => p));
                yield return datagram.ToArray();
            }
        }

        private static byte[] Psi(byte[] section)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in section)
            {
                crc ^= (uint)b << 24;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
                }
            }
            return new byte[] { 0 }.Concat(section).Concat(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }).ToArray();
        }

        /// <summary>One 188-byte TS packet; a short payload is preceded by adaptation-field stuffing.</summary>
        private static byte[] TsPacket(int pid, bool unitStart, int continuity, byte[] payload)
        {
            var packet = new List<byte> { 0x47, (byte)((unitStart ? 0x40 : 0) | pid >> 8), (byte)pid };
            if (payload.Length < 184)
            {
                int adaptationLength = 183 - payload.Length;
                packet.Add((byte)(0x30 | continuity & 0x0F));
                packet.Add((byte)adaptationLength);
                if (adaptationLength > 0)
                {
                    // The adaptation field's flag byte is always zero, so no packet carries a PCR,
                    // which MPEG-TS requires at least every 100 ms for a program.
                    packet.Add(0);
                    packet.AddRange(Enumerable.Repeat((byte)0xFF, adaptationLength - 1));
                }
            }
            else
            {
                packet.Add((byte)(0x10 | continuity & 0x0F));
            }
            packet.AddRange(payload);
            return packet.ToArray();
        }
    }
}
