using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Lantedor.Diagnostics
{
    /// <summary>
    /// Receives syslog datagrams (one line each, as devices send them over UDP) on a port and
    /// raises <see cref="Messages"/> with the sender's address and the line, until disposed.
    /// </summary>
    public sealed class SimpleSyslogServer : IDisposable
    {
        private readonly UdpClient m_client;
        private volatile bool m_disposed;

        public sealed class SyslogLine
        {
            public SyslogLine(IPAddress source, string line)
            {
                Source = source;
                Line = line;
            }

            public IPAddress Source { get; private set; }
            public string Line { get; private set; }
        }

        /// <summary>Binds the port at once; a port already taken or one that needs rights throws here.</summary>
        public SimpleSyslogServer(int port)
        {
            m_client = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            Task.Run(ReceiveLoop);
        }

        public event Action<SyslogLine> Messages;

        private async Task ReceiveLoop()
        {
            while (!m_disposed)
            {
                UdpReceiveResult datagram;
                try
                {
                    datagram = await m_client.ReceiveAsync().ConfigureAwait(false);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException)
                {
                    if (m_disposed)
                        return;
                    continue;
                }
                var line = Encoding.UTF8.GetString(datagram.Buffer).TrimEnd('\0', '\r', '\n');
                Messages?.Invoke(new SyslogLine(datagram.RemoteEndPoint.Address, line));
            }
        }

        public void Dispose()
        {
            m_disposed = true;
            m_client.Close();
        }
    }
}
