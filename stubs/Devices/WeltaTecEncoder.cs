// Stands in for an ATEME/WeltaTec encoder board (driver 025_WeltaTec): not the vendor's firmware,
// only the binary frames the driver's jobs send on its control port (TCP 5001) and its serial
// pass-through port, answered from a small board state of its own, on 127.0.0.1.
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
    /// Devices WeltaTecEncoder CONTROLPORT [SERIALPORT] (the driver's are 5001 and 5002). Every
    /// connection first gets the 8-byte connection message (protocol version, 3 zero bytes, client
    /// id as big-endian int32). Then each frame is a 16-byte header (prefix = version&lt;&lt;3 | kind,
    /// kind 0 request / 1 reply; basic type; uint16 message type; int32 client id; uint16 sequence;
    /// 2 reserved; int32 payload length) and its payload. Control port: 1 board description
    /// (type, MAC text, number of inputs), 2 streaming configuration of a one-based stream index,
    /// 3 set a streaming configuration (echoed back), 4 save (no payload). Serial port: request
    /// frames of basic type 1 (serial) are recorded and their bytes sent back in a reply frame
    /// (a loopback serial device).
    /// </summary>
    public sealed class WeltaTecEncoder : IDevice
    {
        public const int DefaultControlPort = 5001;
        public const int DefaultSerialPort = 5002;
        private const int HeaderSize = 16;
        private const int BoardDescSize = 32;
        private const int StreamConfigSize = 64;

        private readonly object m_lock = new object();
        private readonly List<TcpListener> m_listeners = new List<TcpListener>();
        private readonly List<TcpClient> m_clients = new List<TcpClient>();
        private readonly List<string> m_requests = new List<string>();
        private readonly List<byte> m_serialReceived = new List<byte>();
        private readonly Dictionary<int, Stream> m_streams = new Dictionary<int, Stream>();
        private int m_nextClientId = 7;
        private int m_serialConnections;
        private bool m_disposed;

        public WeltaTecEncoder()
        {
            // Two inputs with two streams each: stream i + 2*n + 1 is input i's stream n.
            for (var index = 1; index <= 4; index++)
            {
                m_streams[index] = new Stream
                {
                    PresentationName = "input" + ((index - 1) % 2 + 1) + "_stream" + ((index - 1) / 2 + 1),
                    MulticastAddress = "239.0.0." + index,
                    MulticastPort = 5000 + 2 * index,
                    Ttl = 0,
                    IsMulticast = false,
                    EnableTcp = false
                };
            }
        }

        /// <summary>Board type as the unit reports it (2 is VSIP4).</summary>
        public int BoardType { get; set; } = 2;
        public string MacAddress { get; set; } = "00:1A:2B:3C:4D:25";
        public int Inputs { get; set; } = 2;
        /// <summary>The version byte of the connection message (the driver accepts 1).</summary>
        public int ProtocolVersion { get; set; } = 1;

        public int ControlPort { get; private set; }
        public int SerialPort { get; private set; }

        /// <summary>Save-configuration requests received.</summary>
        public int Saves { get; private set; }

        /// <summary>Each control request as "Type" or "Type index" (GetStreamingConfiguration / SetStreamingConfiguration), in order.</summary>
        public string[] Requests
        {
            get { lock (m_lock) { return m_requests.ToArray(); } }
        }

        /// <summary>Connections accepted on the serial pass-through port (the driver's probe included).</summary>
        public int SerialConnections
        {
            get { return Volatile.Read(ref m_serialConnections); }
        }

        /// <summary>Bytes received on the serial pass-through port.</summary>
        public byte[] SerialReceived
        {
            get { lock (m_lock) { return m_serialReceived.ToArray(); } }
        }

        /// <summary>A copy of the one-based stream's settings.</summary>
        public Stream GetStream(int index)
        {
            lock (m_lock) { return m_streams[index].Clone(); }
        }

        public void Start(IPAddress address, int[] ports)
        {
            ControlPort = Listen(address, ports.Length > 0 ? ports[0] : DefaultControlPort, ServeControl);
            SerialPort = Listen(address, ports.Length > 1 ? ports[1] : DefaultSerialPort, ServeSerial);
        }

        public void Dispose()
        {
            lock (m_lock)
            {
                m_disposed = true;
                m_listeners.ForEach(l => l.Stop());
                m_clients.ForEach(c => c.Close());
                m_clients.Clear();
            }
        }

        private int Listen(IPAddress address, int port, Action<NetworkStream> serve)
        {
            var listener = new TcpListener(address, port);
            listener.Start();
            lock (m_lock)
            {
                m_listeners.Add(listener);
            }
            new Thread(() => Accept(listener, serve)) { IsBackground = true, Name = "WeltaTecEncoder" }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private void Accept(TcpListener listener, Action<NetworkStream> serve)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                lock (m_lock)
                {
                    if (m_disposed)
                    {
                        client.Close();
                        return;
                    }
                    m_clients.Add(client);
                    if (m_listeners.IndexOf(listener) == 1)
                    {
                        m_serialConnections++;
                    }
                }
                new Thread(() =>
                {
                    try
                    {
                        using (client)
                        {
                            var stream = client.GetStream();
                            var hello = new byte[8];
                            hello[0] = (byte)ProtocolVersion;
                            WriteInt32(hello, 4, Interlocked.Increment(ref m_nextClientId));
                            stream.Write(hello, 0, hello.Length);
                            serve(stream);
                        }
                    }
                    catch (Exception)
                    {
                        // The driver closed the connection (or the device was disposed).
                    }
                    lock (m_lock)
                    {
                        m_clients.Remove(client);
                    }
                }) { IsBackground = true }.Start();
            }
        }

        private void ServeControl(NetworkStream stream)
        {
            byte[] header;
            while ((header = ReadExactly(stream, HeaderSize)) != null)
            {
                var payload = ReadExactly(stream, ReadInt32(header, 12)) ?? new byte[0];
                var type = (header[2] << 8) | header[3];
                byte[] reply = new byte[0];
                lock (m_lock)
                {
                    switch (type)
                    {
                        case 1:
                            m_requests.Add("GetBoardDescription");
                            reply = new byte[BoardDescSize];
                            WriteInt32(reply, 0, BoardType);
                            Encoding.ASCII.GetBytes(MacAddress).CopyTo(reply, 4);
                            WriteInt32(reply, 24, Inputs);
                            break;
                        case 2:
                            var index = payload.Length >= 4 ? ReadInt32(payload, 0) : 0;
                            m_requests.Add("GetStreamingConfiguration " + index);
                            Stream found;
                            if (m_streams.TryGetValue(index, out found))
                            {
                                reply = found.GetData(index);
                            }
                            break;
                        case 3:
                            if (payload.Length >= StreamConfigSize && m_streams.ContainsKey(ReadInt32(payload, 0)))
                            {
                                var set = ReadInt32(payload, 0);
                                m_requests.Add("SetStreamingConfiguration " + set);
                                m_streams[set].SetData(payload);
                                reply = m_streams[set].GetData(set);
                            }
                            else
                            {
                                m_requests.Add("SetStreamingConfiguration ?");
                            }
                            break;
                        case 4:
                            m_requests.Add("SaveConfiguration");
                            Saves++;
                            break;
                        default:
                            m_requests.Add("Unknown " + type);
                            break;
                    }
                }
                Reply(stream, header, reply);
            }
        }

        private void ServeSerial(NetworkStream stream)
        {
            byte[] header;
            while ((header = ReadExactly(stream, HeaderSize)) != null)
            {
                var payload = ReadExactly(stream, ReadInt32(header, 12)) ?? new byte[0];
                if (header[1] == 1 && (header[0] & 3) == 0)
                {
                    lock (m_lock)
                    {
                        m_serialReceived.AddRange(payload);
                    }
                    Reply(stream, header, payload);
                }
            }
        }

        /// <summary>The request's header turned into a reply (kind 1) with the reply's length, then the reply.</summary>
        private static void Reply(NetworkStream stream, byte[] request, byte[] payload)
        {
            var header = (byte[])request.Clone();
            header[0] = (byte)((header[0] & ~3) | 1);
            WriteInt32(header, 12, payload.Length);
            var frame = header.Concat(payload).ToArray();
            stream.Write(frame, 0, frame.Length);
        }

        /// <summary>Exactly count bytes, or null when the connection ends first.</summary>
        private static byte[] ReadExactly(NetworkStream stream, int count)
        {
            var buffer = new byte[Math.Max(0, count)];
            var read = 0;
            while (read < buffer.Length)
            {
                var n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        private static int ReadInt32(byte[] data, int offset)
        {
            return (data[offset] << 24) | (data[offset + 1] << 16) | (data[offset + 2] << 8) | data[offset + 3];
        }

        private static void WriteInt32(byte[] data, int offset, int value)
        {
            data[offset] = (byte)(value >> 24);
            data[offset + 1] = (byte)(value >> 16);
            data[offset + 2] = (byte)(value >> 8);
            data[offset + 3] = (byte)value;
        }

        private static string ReadText(byte[] data, int offset, int size)
        {
            return Encoding.ASCII.GetString(data, offset, size).Split('\0')[0];
        }

        /// <summary>
        /// One stream's settings, as the 64-byte streaming configuration carries them: index,
        /// presentation name (32), multicast address (16), port, TTL, multicast on, TCP on.
        /// </summary>
        public sealed class Stream
        {
            public string PresentationName { get; set; }
            public string MulticastAddress { get; set; }
            public int MulticastPort { get; set; }
            public int Ttl { get; set; }
            public bool IsMulticast { get; set; }
            public bool EnableTcp { get; set; }

            public Stream Clone()
            {
                return (Stream)MemberwiseClone();
            }

            public byte[] GetData(int index)
            {
                var data = new byte[StreamConfigSize];
                WriteInt32(data, 0, index);
                Array.Copy(Encoding.ASCII.GetBytes(PresentationName), 0, data, 4, Math.Min(32, PresentationName.Length));
                Array.Copy(Encoding.ASCII.GetBytes(MulticastAddress), 0, data, 36, Math.Min(16, MulticastAddress.Length));
                WriteInt32(data, 52, MulticastPort);
                WriteInt32(data, 56, Ttl);
                data[60] = (byte)(IsMulticast ? 1 : 0);
                data[61] = (byte)(EnableTcp ? 1 : 0);
                return data;
            }

            public void SetData(byte[] data)
            {
                MulticastAddress = ReadText(data, 36, 16);
                MulticastPort = ReadInt32(data, 52);
                Ttl = ReadInt32(data, 56);
                IsMulticast = data[60] != 0;
                EnableTcp = data[61] != 0;
            }
        }
    }
}
