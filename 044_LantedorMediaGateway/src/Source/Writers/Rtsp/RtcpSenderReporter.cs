/*
 * Counts the RTP packets and bytes sent and decides after each frame whether an RTCP sender report
 * is due. A report is due when the report interval has passed on the wall clock since the last
 * report, or when a frame's timestamp moves from the previous frame's by more than the jump
 * threshold, in either direction. The counters are never reset, so every report carries the totals
 * since construction. Callers call FrameSent after sending a frame's packets and send the report
 * it returns, if any.
 */
using System;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Activities;
using Lantedor.Net.Streaming.Rtcp;
using Lantedor.Utils;

namespace Lantedor.Media.Gateway.Source.Writers.Rtsp
{
    internal class RtcpSenderReporter : Loggable
    {
        private readonly TimeSpan m_reportInterval;
        private readonly TimeSpan m_jumpThreshold;
        /// <summary>
        /// Both times start at DateTime.MinValue, so the first FrameSent always produces a report.
        /// </summary>
        private DateTime m_lastSenderReport;
        private DateTime m_lastFrameTime;
        /// <summary>
        /// Unsigned counters that, in the default unchecked context, wrap past uint.MaxValue.
        /// </summary>
        private uint m_byteCount;
        private uint m_packetCount;

        public RtcpSenderReporter(TimeSpan reportInterval, TimeSpan jumpThreshold)
        {
            m_reportInterval = reportInterval;
            m_jumpThreshold = jumpThreshold;
        }

        public SenderReport FrameSent (RtpFrameData rtpFrameData)
        {
            // Statistics are added before the check, so a report includes the frame just sent.
            CumulateStatistics(rtpFrameData);

            if (!IsSenderReportOverdue(rtpFrameData.Timestamp))
                return null;

            return CreateSenderReport(rtpFrameData);
        }

        private void CumulateStatistics(RtpFrameData rtpFrameData)
        {
            m_packetCount += (uint)rtpFrameData.Frame.Count;

            foreach (var packet in rtpFrameData.Frame)
            {
                m_byteCount += (uint)packet.Buffer.DataSize;
            }
        }

        private SenderReport CreateSenderReport(RtpFrameData rtpFrameData)
        {
            var senderReport = new SenderReport(rtpFrameData.Timestamp, rtpFrameData.RtpFrameTime, m_packetCount, m_byteCount);

            // The SSRC comes from the frame's first packet, so the frame must hold at least one
            // packet.
            senderReport.Ssrc = rtpFrameData.Frame[0].Ssrc;

            // The last-report time is wall-clock time from TimeProvider, while the jump test
            // compares frame timestamps.
            m_lastSenderReport = TimeProvider.FuncUtcNow();
            if (Logger.IsDebugEnabled)
            {
                Logger.TraceDebug("Sender report at {0}: RtpTimeStamp {1} = {2}. {3} Packets. {4} Bytes",
                                  m_lastSenderReport,
                                  rtpFrameData.RtpFrameTime,
                                  rtpFrameData.Timestamp.ToLogTime(),
                                  m_packetCount,
                                  m_byteCount);
            }

            return senderReport;
        }

        private bool IsSenderReportOverdue(DateTime currentFrameTimeStamp)
        {
            // Example with a 5 s interval and a 2 s threshold: a last report 6 s ago is overdue;
            // so is a frame at 14.5 s after one at 12.0 s (a 2.5 s jump), and so is a jump
            // backwards of the same size.
            var result = TimeProvider.FuncUtcNow() - m_lastSenderReport > m_reportInterval
                         || (currentFrameTimeStamp - m_lastFrameTime).AbsoluteValue() > m_jumpThreshold;

            if (Logger.IsDebugEnabled && result)
            {
                if (TimeProvider.FuncUtcNow() - m_lastSenderReport > m_reportInterval)
                {
                    Logger.TraceDebug("SenderReport will be generated. Last report {0}, current time {1}, threshold {2}",
                                      m_lastSenderReport.ToLogTime(),
                                      TimeProvider.FuncUtcNow().ToLogTime(),
                                      m_reportInterval.ToLogSpan());
                }
                else
                {
                    Logger.TraceDebug("SenderReport will be generated. Last frame timestamp {0}, current timestamp {1}, threshold {2}",
                                      currentFrameTimeStamp.ToLogTime(),
                                      m_lastFrameTime.ToLogTime(),
                                      m_jumpThreshold.ToLogSpan());
                }                
            }

            // Updated on every call, whether or not a report is produced, so jumps are always
            // measured against the immediately preceding frame.
            m_lastFrameTime = currentFrameTimeStamp;

            return result;
        }
    }
}
