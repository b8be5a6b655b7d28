// Stands in for an Ixvitra NETH264ENC H.264 encoder (driver 004_EvmeBex): not the vendor's
// firmware, only its status page "/" with the MAC address, and a plain MPEG-TS sender over UDP
// for the driver's read-only models, on 127.0.0.1.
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
    /// Devices EvmeBexEncoder HTTPPORT [UDPPORT]: page "/" lists the MAC address as
    /// <c>var macaddress = "..."</c>; every other path is 404. With a UDP port, it sends a short
    /// MPEG-TS stream to 127.0.0.1:UDPPORT, ten frames a second, in datagrams of seven TS packets:
    /// PAT and PMTs, then one H.264 access unit per program (program n on PMT PID 0x100+n, video PID
    /// 0x200+n, its access units tagged with n).
    /// </summary>
    public sealed class EvmeBexEncoder : IDevice
    {
        /// <summary>
        /// Serves an HTTP page on a TCP listener that gives the MAC address and the program count,
        /// and records each requested path. Once SendTo has been called, a 100 ms timer runs
        /// SendFrame, which builds a PAT, one PMT per program and one PES-wrapped access unit per
        /// program. SendFrame cuts these into 188-byte TS packets and sends them in UDP datagrams
        /// of up to seven packets. The request list, UDP client, frame and datagram counts and
        /// per-PID continuity counters are shared between threads under m_lock. Packet reads and
        /// advances the continuity counters, and it is only reached from within SendFrame's lock.
        /// </summary>
        private const int TsPacketSize = 188;
        private const int PacketsPerDatagram = 7;

        private readonly object m_lock = new object();
        private readonly List<string> m_requests = new List<string>();
        private readonly Dictionary<int, int> m_continuity = new Dictionary<int, int>();
        private TcpListener m_listener;
        private Timer m_sender;
        private UdpClient m_udp;
        private IPEndPoint m_destination;
        private int m_frames;
        private int m_datagrams;

        public string MacAddress { get; set; } = "02:00:1E:04:00:80";

        /// <summary>Programs the stream carries, one H.264 video each (at most 8 are followed by the driver).</summary>
        public int Programs { get; set; } = 2;

        /// <summary>The HTTP port (the first one given, 0 for any free port).</summary>
        public int Port { get; private set; }

        /// <summary>Paths asked for on the HTTP port, in order.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        /// <summary>Datagrams sent so far.</summary>
        public int DatagramsSent
        {
            get { lock (m_lock) { return m_datagrams; } }
        }

        public void Start(IPAddress address, int[] ports)
        {
            m_listener = new TcpListener(address, ports.Length > 0 ? ports[0] : 0);
            m_listener.Start();
            Port = ((IPEndPoint)m_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "EvmeBexEncoder" }.Start();
            if (ports.Length > 1 && ports[1] > 0)
            {
                SendTo(new IPEndPoint(address, ports[1]));
            }
        }

        /// <summary>Starts (or moves) the MPEG-TS stream to destination (a multicast group stays on this machine).</summary>
        public void SendTo(IPEndPoint destination)
        {
            lock (m_lock)
            {
                m_destination = destination;
                if (m_udp == null)
                {
                    m_udp = new UdpClient(AddressFamily.InterNetwork);
                    // A multicast stream is only looped back to this machine, never sent out.
                    m_udp.Client.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 0);
                    m_sender = new Timer(_ => SendFrame(), null, 0, 100);
                }
            }
        }

        /// <summary>Stops the MPEG-TS stream (the page stays up).</summary>
        public void StopSending()
        {
            lock (m_lock)
            {
                m_sender?.Dispose();
                m_sender = null;
                m_udp?.Close();
                m_udp = null;
            }
        }

        public void Dispose()
        {
            StopSending();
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
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                    }
                    if (requestLine == null)
                    {
                        return;
                    }
                    var path = requestLine.Split(' ')[1];
                    lock (m_lock)
                    {
                        m_requests.Add(path);
                    }
                    int status = 404;
                    var body = "<html><body>Not found</body></html>";
                    if (path.Split('?')[0] == "/")
                    {
                        status = 200;
                        body = "<html><head><title>NETH264ENC</title>\r\n<script>\r\nvar macaddress = \"" + MacAddress +
                               "\";\r\nvar channels = " + Programs + ";\r\n</script></head>\r\n<body>NETH264ENC H.264 encoder</body></html>\r\n";
                    }
                    var bytes = Encoding.ASCII.GetBytes(body);
                    var head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: text/html\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
                        status, status == 200 ? "OK" : "Not Found", bytes.Length));
                    stream.Write(head, 0, head.Length);
                    stream.Write(bytes, 0, bytes.Length);
                    stream.Flush();
                }
                catch (IOException)
                {
                }
            }
        }

        private void SendFrame()
        {
            lock (m_lock)
            {
                if (m_udp == null)
                {
                    return;
                }
                var packets = new List<byte[]>();
                packets.Add(Section(0, PsiPat()));
                for (int n = 1; n <= Programs; n++)
                {
                    packets.Add(Section(0x100 + n, PsiPmt(n)));
                }
                for (int n = 1; n <= Programs; n++)
                {
                    packets.AddRange(Pes(0x200 + n, AccessUnit(n, m_frames), m_frames * 9000L));
                }
                m_frames++;
                for (int i = 0; i < packets.Count; i += PacketsPerDatagram)
                {
                    var datagram = packets.Skip(i).Take(PacketsPerDatagram).SelectMany(p => p).ToArray();
                    try
                    {
                        m_udp.Send(datagram, datagram.Length, m_destination);
                        m_datagrams++;
                    }
                    catch (SocketException)
                    {
                    }
                }
            }
        }

        /// <summary>One H.264 access unit: AUD, SPS, PPS and an IDR slice whose bytes carry the program number.</summary>
        private static byte[] AccessUnit(int program, int frame)
        {
            // The slice bytes are fixed filler that carries the program and frame numbers, not
            // video encoded from an input as on the encoder itself.
            var au = new List<byte> { 0, 0, 0, 1, 0x09, 0xF0, 0, 0, 0, 1, 0x67, 0x42, 0x00, 0x1E, 0x95, 0xA8, 0x28, 0x0F, 0x64, 0, 0, 0, 1, 0x68, 0xCE, 0x3C, 0x80, 0, 0, 0, 1, 0x65, 0x88, (byte)program, (byte)frame };
            au.AddRange(Enumerable.Range(0, 600).Select(i => (byte)(0x10 + (i + program) % 0xE0)));
            return au.ToArray();
        }

        private byte[] PsiPat()
        {
            var s = new List<byte> { 0x00, 0, 0, 0x00, 0x01, 0xC1, 0x00, 0x00 };
            for (int n = 1; n <= Programs; n++)
            {
                int pid = 0x100 + n;
                s.AddRange(new[] { (byte)(n >> 8), (byte)n, (byte)(0xE0 | (pid >> 8)), (byte)pid });
            }
            return WithLengthAndCrc(s);
        }

        private static byte[] PsiPmt(int program)
        {
            int video = 0x200 + program;
            var s = new List<byte> { 0x02, 0, 0, (byte)(program >> 8), (byte)program, 0xC1, 0x00, 0x00, (byte)(0xE0 | (video >> 8)), (byte)video, 0xF0, 0x00,
                                     0x1B, (byte)(0xE0 | (video >> 8)), (byte)video, 0xF0, 0x00 };
            return WithLengthAndCrc(s);
        }

        private static byte[] WithLengthAndCrc(List<byte> section)
        {
            int length = section.Count - 3 + 4;
            section[1] = (byte)(0xB0 | (length >> 8));
            section[2] = (byte)length;
            uint crc = Crc32(section);
            section.AddRange(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            return section.ToArray();
        }

        private static uint Crc32(IEnumerable<byte> data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (var b in data)
            {
                crc ^= (uint)b << 24;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
                }
            }
            return crc;
        }

        private byte[] Section(int pid, byte[] section)
        {
            var payload = new List<byte> { 0x00 };
            payload.AddRange(section);
            while (payload.Count < TsPacketSize - 4)
            {
                payload.Add(0xFF);
            }
            return Packet(pid, true, payload.ToArray(), 0);
        }

        private IEnumerable<byte[]> Pes(int pid, byte[] es, long pts)
        {
            var pes = new List<byte> { 0, 0, 1, 0xE0, 0, 0, 0x80, 0x80, 5,
                (byte)(0x21 | ((pts >> 29) & 0x0E)), (byte)(pts >> 22), (byte)(0x01 | ((pts >> 14) & 0xFE)), (byte)(pts >> 7), (byte)(0x01 | ((pts << 1) & 0xFE)) };
            pes.AddRange(es);
            int declared = pes.Count - 6;
            pes[4] = (byte)(declared >> 8);
            pes[5] = (byte)declared;
            var data = pes.ToArray();
            for (int offset = 0; offset < data.Length; offset += TsPacketSize - 4)
            {
                int count = Math.Min(TsPacketSize - 4, data.Length - offset);
                var chunk = new byte[count];
                Array.Copy(data, offset, chunk, 0, count);
                yield return Packet(pid, offset == 0, chunk, TsPacketSize - 4 - count);
            }
        }

        /// <summary>A TS packet; stuffing bytes go into an adaptation field before the payload.</summary>
        private byte[] Packet(int pid, bool start, byte[] payload, int stuffing)
        {
            int cc;
            m_continuity.TryGetValue(pid, out cc);
            m_continuity[pid] = (cc + 1) & 0x0F;
            var packet = new List<byte> { 0x47, (byte)((start ? 0x40 : 0) | (pid >> 8)), (byte)pid, (byte)((stuffing > 0 ? 0x30 : 0x10) | cc) };
            if (stuffing > 0)
            {
                packet.Add((byte)(stuffing - 1));
                if (stuffing > 1)
                {
                    packet.Add(0x00);
                    packet.AddRange(Enumerable.Repeat((byte)0xFF, stuffing - 2));
                }
            }
            packet.AddRange(payload);
            return packet.ToArray();
        }
    }
}
