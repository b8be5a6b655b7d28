using System;
using System.Net;
using System.Net.Sockets;
using Lantedor.Memory;
using UnitDriverBase;
using UnitDriverCommon;

namespace PacketForwarder
{
    /// <summary>
    /// Sends the packets a packetizer hands it to one destination, usually the archiver. Each
    /// buffer is one RTP packet; Send always releases it.
    /// </summary>
    public class Forwarder : IStreamForwarder
    {
        private const string TraceName = "PacketForwarder";
        private const int TcpConnectTimeoutMs = 5000;

        private readonly object m_lock = new object();
        private readonly string m_destinationAddress;
        private readonly int m_destinationPort;
        private readonly ConnectionType m_connectionType;
        private readonly string m_localPort;
        private Socket m_socket;
        private byte[] m_tcpFrame = new byte[0];

        /// <param name="destinationAddress">IP address (or host name) the packets go to.</param>
        /// <param name="destinationPort">Port the packets go to.</param>
        /// <param name="connectionType">UDP (unicast or multicast by the address) or TCP.</param>
        /// <param name="localPort">Local port to send from; null or empty lets the system pick.</param>
        public Forwarder(string destinationAddress, int destinationPort, ConnectionType connectionType = ConnectionType.Udp, string localPort = null)
        {
            m_destinationAddress = destinationAddress;
            m_destinationPort = destinationPort;
            m_connectionType = connectionType;
            m_localPort = localPort;
        }

        public bool Connect()
        {
            lock (m_lock)
            {
                if (m_socket != null)
                {
                    return true;
                }
                Socket socket = null;
                try
                {
                    var destination = new IPEndPoint(ResolveAddress(m_destinationAddress), m_destinationPort);
                    if (m_connectionType == ConnectionType.Tcp)
                    {
                        socket = new Socket(destination.AddressFamily, SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
                        BindLocalPort(socket, destination.AddressFamily);
                        var pending = socket.BeginConnect(destination, null, null);
                        if (!pending.AsyncWaitHandle.WaitOne(TcpConnectTimeoutMs))
                        {
                            throw new SocketException((int)SocketError.TimedOut);
                        }
                        socket.EndConnect(pending);
                    }
                    else
                    {
                        socket = new Socket(destination.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                        BindLocalPort(socket, destination.AddressFamily);
                        // A connected datagram socket sends to the destination alone, unicast or
                        // multicast group alike; the group needs no join to be sent to.
                        socket.Connect(destination);
                    }
                    m_socket = socket;
                    return true;
                }
                catch (Exception e)
                {
                    if (socket != null)
                    {
                        socket.Close();
                    }
                    DebugTrace.Warning(TraceName, Guid.Empty, "Could not connect to " + m_destinationAddress + ":" + m_destinationPort + " (" + m_connectionType + "): " + e.Message);
                    return false;
                }
            }
        }

        public bool IsConnected()
        {
            lock (m_lock)
            {
                return m_socket != null;
            }
        }

        /// <summary>
        /// Sends buffer's DataSize bytes from DataOffset as one packet. A send that fails on TCP
        /// closes the connection, so IsConnected turns false and the owner may Reconnect; a
        /// failed UDP send only loses that packet.
        /// </summary>
        public void Send(IBuffer buffer)
        {
            if (buffer == null)
            {
                return;
            }
            try
            {
                lock (m_lock)
                {
                    if (m_socket == null)
                    {
                        return;
                    }
                    try
                    {
                        if (m_connectionType == ConnectionType.Tcp)
                        {
                            SendFramed(buffer);
                        }
                        else
                        {
                            m_socket.Send(buffer.Data, buffer.DataOffset, buffer.DataSize, SocketFlags.None);
                        }
                    }
                    catch (SocketException e)
                    {
                        if (m_connectionType == ConnectionType.Tcp)
                        {
                            DebugTrace.Warning(TraceName, Guid.Empty, "Connection to " + m_destinationAddress + ":" + m_destinationPort + " lost: " + e.Message);
                            CloseSocket();
                        }
                    }
                    catch (ObjectDisposedException)
                    {
                        m_socket = null;
                    }
                }
            }
            finally
            {
                buffer.Release();
            }
        }

        public bool Reconnect()
        {
            Close();
            return Connect();
        }

        public bool Close()
        {
            lock (m_lock)
            {
                CloseSocket();
                return true;
            }
        }

        /// <summary>
        /// The destination is fixed at construction; none of the stream's parameters change it.
        /// </summary>
        public bool SetConfig(ParamValuePairContainer paramValuePairContainer)
        {
            return true;
        }

        private void SendFramed(IBuffer buffer)
        {
            // RFC 4571: two bytes of length, then the packet, in one write so that packets from
            // one stream never interleave on the connection.
            int size = buffer.DataSize;
            if (size > ushort.MaxValue)
            {
                throw new ArgumentException("An RTP packet over TCP is at most 65535 bytes.");
            }
            if (m_tcpFrame.Length < size + 2)
            {
                m_tcpFrame = new byte[size + 2];
            }
            m_tcpFrame[0] = (byte)(size >> 8);
            m_tcpFrame[1] = (byte)size;
            Buffer.BlockCopy(buffer.Data, buffer.DataOffset, m_tcpFrame, 2, size);
            m_socket.Send(m_tcpFrame, 0, size + 2, SocketFlags.None);
        }

        private void BindLocalPort(Socket socket, AddressFamily family)
        {
            int localPort;
            if (!string.IsNullOrEmpty(m_localPort) && int.TryParse(m_localPort, out localPort))
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(family == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, localPort));
            }
        }

        private void CloseSocket()
        {
            if (m_socket != null)
            {
                try
                {
                    if (m_connectionType == ConnectionType.Tcp && m_socket.Connected)
                    {
                        m_socket.Shutdown(SocketShutdown.Both);
                    }
                }
                catch (SocketException)
                {
                }
                m_socket.Close();
                m_socket = null;
            }
        }

        private static IPAddress ResolveAddress(string address)
        {
            IPAddress ipAddress;
            if (IPAddress.TryParse(address, out ipAddress))
            {
                return ipAddress;
            }
            foreach (var candidate in Dns.GetHostAddresses(address))
            {
                if (candidate.AddressFamily == AddressFamily.InterNetwork)
                {
                    return candidate;
                }
            }
            throw new SocketException((int)SocketError.HostNotFound);
        }
    }
}
