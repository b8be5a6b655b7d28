// Written from its callers in 051: the RTP timestamps of frame times on a media clock (90 kHz
// for video unless told otherwise), counted from the first time it is given.
using System;

namespace Lantedor.Net.Streaming.Rtp
{
    public class RtpTimeComputer
    {
        private DateTime? m_origin;

        public RtpTimeComputer(int clockRate = 90000)
        {
            ClockRate = clockRate;
        }

        public int ClockRate { get; }

        public uint ComputeRtspTimeStamp(DateTime frameTime)
        {
            if (m_origin == null)
                m_origin = frameTime;
            return unchecked((uint)(long)((frameTime - m_origin.Value).TotalSeconds * ClockRate));
        }
    }
}
