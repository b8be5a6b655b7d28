/*
 * Chooses and builds the writer for an RTSP request from its Transport header. UDP unicast sends
 * to the address the request came from, on the client's ports. UDP multicast first joins the media
 * source's existing multicast writer; otherwise it takes a new address from the gateway role and
 * uses the configured multicast port. TCP sends over the RTSP connection through the server
 * callback. The header is updated in place with the chosen destination and ports, each new writer
 * is registered with the media source, and null is returned when there is no Transport header or
 * the transport is unknown.
 */
using System;
using System.Threading.Tasks;
using Lantedor.Extensions;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Server;

namespace Lantedor.Media.Gateway.Source.Writers.Rtsp
{
    internal class RtspStreamWriterFactory : IStreamWriterFactory
    {
        private readonly IMediaGatewayRole m_gatewayRole;
        private readonly AgentConfiguration m_configuration;
        private readonly RtspRequest m_request;
        private readonly IRtspServerCallback m_callback;

        public RtspStreamWriterFactory(IMediaGatewayRole gatewayRole, AgentConfiguration configuration, RtspRequest request, IRtspServerCallback callback)
        {
            m_gatewayRole = gatewayRole;
            m_configuration = configuration;
            m_request = request;
            m_callback = callback;
        }

        public async Task<IStreamWriter> CreateOutputAsync(IMediaSource mediaSource, StringId<SessionId> sessionId)
        {
            // The as-cast yields null when the field is missing or is not a transport header.
            var transport = m_request.Header.GetHeaderField("Transport") as RtspHeaderTransport;

            if (transport == null)
                return null;

            IStreamWriter writer;
            switch (transport.Transport)
            {
                case "UDP":
                    if (transport.TransportMode == "multicast")
                    {
                        // Attempt to attach to an existing multicast
                        writer = mediaSource.GetMulticastWriter();
                        if (writer != null)
                        {
                            // The existing writer gains this session; AddRef throws if the session
                            // is already on it.
                            writer.AddRef(sessionId);
                            break;
                        }
                    }

                    AllocatedAddress allocatedAddress;
                    ushort destinationPort;
                    ushort secondaryDestinationPort;

                    if (transport.TransportMode == "multicast")
                    {
                        // The new address is wrapped in a RoleAllocatedAddress, which the UDP
                        // writer disposes when it is disposed.
                        var address = await m_gatewayRole.GetNextAvailableAddressAsync();

                        allocatedAddress = new RoleAllocatedAddress(address, m_gatewayRole);

                        // RTP goes to the configured multicast port and RTCP to the next one, for
                        // example 5000 and 5001, and the client port in the header is overwritten
                        // to match.
                        transport.PortRtp = m_configuration.StartMulticastEndPoint.Port;
                        destinationPort = (ushort)transport.PortRtp;
                        secondaryDestinationPort = (ushort)(transport.PortRtp + 1);
                        transport.ClientPortRtp = destinationPort;
                    }
                    else
                    {
                        // For unicast, the destination is the request's sender, using the RTP and
                        // RTCP ports from the client's header.
                        allocatedAddress = new AllocatedAddress(m_request.ReceivedFrom.Address);
                        destinationPort = (ushort)transport.ClientPortRtp;
                        secondaryDestinationPort = (ushort)transport.ClientPortRtcp;
                    }
                    transport.Destination = allocatedAddress.Address;

                    writer = new UdpRtspStreamWriter(m_configuration, sessionId, transport, allocatedAddress, destinationPort, secondaryDestinationPort);

                    mediaSource.SetWriter(writer);
                    break;

                case "TCP":
                    transport.Destination = m_request.ReceivedFrom.Address;
                    // The interleaved channel numbers from the header become the writer's RTP and
                    // RTCP channel identifiers.
                    writer = new TcpRtspStreamWriter(m_configuration, sessionId, transport, m_callback, transport.InterleavedFirst, transport.InterleavedLast);
                    mediaSource.SetWriter(writer);
                    break;

                default:
                    return null;
            }

            return writer;
        }
    }
}
