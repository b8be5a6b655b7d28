/*
 * Pairs a UdpClient with the link configuration whose test packets it sends, as built by
 * UdpSenderService.
 */
using System.Net.Sockets;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    public class UdpClientInfo
    {
        public readonly LinkConfiguration LinkConfiguration;

        public readonly UdpClient UdpClient;

        public UdpClientInfo(UdpClient udpClient, LinkConfiguration linkConfiguration)
        {

            UdpClient = udpClient;
            LinkConfiguration = linkConfiguration;
        }
    }
}
