/*
 * Pairs a TcpClient with its link configuration and a private lock object. TcpSenderService holds
 * that lock both in its retry tick and in the connect callback.
 */
using System.Net.Sockets;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    public class TcpSenderInfo
    {
        public readonly object SynchRoot;

        public readonly TcpClient TcpSender;

        public readonly LinkConfiguration LinkConfiguration;

        public TcpSenderInfo(TcpClient tcpSender, LinkConfiguration linkConfiguration)
        {
            TcpSender = tcpSender;
            LinkConfiguration = linkConfiguration;
            SynchRoot = new object();
        }
    }
}
