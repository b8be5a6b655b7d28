/*
 * Sends each frame's RTP packets as UDP datagrams to the allocated address and destination port
 * and, when a second port is given, sends RTCP sender reports to that port at the same address.
 * For a multicast address the socket gets a TTL of 128, joins the group if configured to, and is
 * connected so packets go out with Send; for unicast each packet is sent with SendTo. The writer
 * owns the socket and the allocated address and disposes both with itself. Sends are synchronous
 * and return finished tasks, and events are accepted but not sent.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lantedor.Configuration;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Activities;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net;
using Lantedor.Utils;
using Lantedor.Net.Streaming.Rtcp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Media.Gateway.Source.Writers.Rtsp
{
    internal class UdpRtspStreamWriter : ContentStreamWriter
    {
        /// <summary>
        /// Fixed at construction by whether the allocated address is a multicast address.
        /// </summary>
        public bool IsMulticast { get; }

        private readonly IPEndPoint m_remoteEndPoint;
        private readonly IPEndPoint m_secondaryRemoteEndPoint;
        private readonly Socket m_socket;
        private readonly AllocatedAddress m_allocatedAddress;
        private readonly RtcpSenderReporter m_rtcpSenderReporter;
        private string m_name;

        public UdpRtspStreamWriter(AgentConfiguration configuration, StringId<SessionId> sessionId, RtspHeaderTransport transport, AllocatedAddress allocatedAddress, ushort destinationPort, ushort? secondaryDestinationPort) : base(configuration, sessionId)
        {
            Transport = transport;
            m_allocatedAddress = allocatedAddress;

            m_remoteEndPoint = new IPEndPoint(m_allocatedAddress.Address, destinationPort);
            m_socket = new Socket(m_allocatedAddress.Address.AddressFamily, SocketType.Dgram, ProtocolType.Udp);

            if (m_allocatedAddress.Address.IsMulticast())
            {
                IsMulticast = true;
                // The multicast settings are read each time a multicast writer is created.
                var p = GlobalConfigurationManager.GetConfigurationSection<MulticastConfigurationSection>("GeneralSettings");

                Logger.TraceDebug("Multicast option: SenderAddMembership is " + p.SenderAddMembership);

                // The TTL limits how many router hops the multicast datagrams may cross.
                m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 128);
                if (p.SenderAddMembership)
                    m_socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(m_allocatedAddress.Address));
                // Connecting fixes the default destination, which is why the multicast path can
                // use Send without an endpoint.
                m_socket.Connect(m_remoteEndPoint);
            }
            else
            {
                IsMulticast = false;
            }

            m_name = "udp:" + allocatedAddress.Address + ":" + destinationPort;

            // Without a secondary port no reporter is created, so no sender reports are sent.
            if (secondaryDestinationPort != null)
            {
                m_secondaryRemoteEndPoint = new IPEndPoint(allocatedAddress.Address, secondaryDestinationPort.Value);
                m_rtcpSenderReporter = new RtcpSenderReporter(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(configuration.FrameJumpThreshold));
            }

            Logger.Debug?.Trace(
                $"Created for session {sessionId} => {allocatedAddress.Address}:{destinationPort}{(secondaryDestinationPort != null ? $"-{secondaryDestinationPort}" : string.Empty)}\r\n{transport}");
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            m_socket.Dispose();
            m_allocatedAddress.Dispose();
            m_rtcpSenderReporter?.Dispose();
        }

        protected override Task SendPrimaryData(StreamableContent eventBatch)
        {
            if (m_socket == null)
                return Task.FromResult(true);

            var batch = eventBatch.To<RtpFrameData>();

            // With the null-conditional call, the arguments, including First and Last, are
            // evaluated only when debug logging is enabled.
            Logger.Debug?.Trace("Sending {0} rtp packet for frame {1} ({2} - {3})", batch.Frame.Count, batch.Timestamp.ToLogTime(),
                                 batch.Frame.First().TimeStamp, batch.Frame.Last().TimeStamp);

            foreach (var rtpPacket in batch.Frame)
            {
                if (IsMulticast)
                {
                    m_socket.Send(rtpPacket.Buffer.Data, rtpPacket.Buffer.DataOffset, rtpPacket.Buffer.DataSize, SocketFlags.None);
                }
                else
                {
                    m_socket.SendTo(rtpPacket.Buffer.Data, rtpPacket.Buffer.DataOffset, rtpPacket.Buffer.DataSize, SocketFlags.None, m_remoteEndPoint);
                }
            }

            var senderReport = m_rtcpSenderReporter?.FrameSent(batch);

            if (senderReport != null)
            {
                Logger.Debug?.Trace(new TraceEntry("Sending sender report...")
                    .SetDetailedMessage("{0}", senderReport));

                var buffer = senderReport.RfcSerialize();
                // The report goes with SendTo to the secondary port at the same address.
                m_socket.SendTo(buffer, 0, buffer.Length, SocketFlags.None, m_secondaryRemoteEndPoint);
            }

            // Socket errors are thrown from this method itself, which ends the queue loop and
            // disposes the writer.
            return Task.FromResult(true);
        }

        protected override Task SendEvent(StreamableContent streamableContent)
        {
            return Task.FromResult(true);
        }
    }
}
