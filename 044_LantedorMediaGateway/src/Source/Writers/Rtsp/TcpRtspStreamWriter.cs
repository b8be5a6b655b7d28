/*
 * Sends each frame's RTP packets over the RTSP connection through the server callback on the first
 * interleaved channel, and any due RTCP sender report on the second. Sends complete before the
 * method returns, so the queue loop sees an already finished task, and events are accepted but not
 * sent.
 */
using System;
using System.Threading.Tasks;
using Lantedor.Media.Activities;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Server;

namespace Lantedor.Media.Gateway.Source.Writers.Rtsp
{
    internal class TcpRtspStreamWriter : ContentStreamWriter
    {
        private IRtspServerCallback m_callback;
        private readonly int m_identifier;
        private readonly int m_identifierSecondary;
        private readonly RtcpSenderReporter m_rtcpSenderReporter;

        public TcpRtspStreamWriter(AgentConfiguration configuration, StringId<SessionId> sessionId, RtspHeaderTransport transport, IRtspServerCallback callback, int identifier, int identifierSecondary)
            : base(configuration, sessionId)
        {
            Transport = transport;
            m_callback = callback;
            m_identifier = identifier;
            m_identifierSecondary = identifierSecondary;
            // Sender reports are due every 5 seconds or on a timestamp jump larger than the
            // configured number of seconds.
            m_rtcpSenderReporter = new RtcpSenderReporter(TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(configuration.FrameJumpThreshold));
        }

        protected override void OnDispose()
        {
            base.OnDispose();
            m_callback = null;
            m_rtcpSenderReporter.Dispose();
        }

        protected override Task SendPrimaryData(StreamableContent eventBatch)
        {
            var batch = eventBatch.To<RtpFrameData>();

            foreach (var rtpPacket in batch.Frame)
            {
                m_callback.SendData(m_identifier, rtpPacket.Buffer.Data, rtpPacket.Buffer.DataOffset, rtpPacket.Buffer.DataSize);
            }

            // Serialized report bytes, or null when no report is due.
            var senderReport = m_rtcpSenderReporter?.FrameSent(batch)?.RfcSerialize();
            if (senderReport != null)
                m_callback.SendData(m_identifierSecondary, senderReport, 0, senderReport.Length);

            // Because the sends are synchronous, an exception from SendData leaves this method
            // directly rather than through the task, which ends the queue loop and disposes the
            // writer.
            return Task.FromResult(true);
        }

        protected override Task SendEvent(StreamableContent streamableContent)
        {
            return Task.FromResult(true);
        }
    }
}
