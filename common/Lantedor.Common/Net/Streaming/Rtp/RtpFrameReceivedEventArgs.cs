// Written from its callers in 051.
using System;

namespace Lantedor.Net.Streaming.Rtp
{
    /// <summary>
    /// Carries one reassembled RTP frame to subscribers, with whether it is a key frame, fixed at
    /// construction.
    /// </summary>
    public class RtpFrameReceivedEventArgs : EventArgs
    {
        public RtpFrameReceivedEventArgs(RtpFrame frame, bool isKeyFrame)
        {
            Frame = frame;
            IsKeyFrame = isKeyFrame;
        }

        public RtpFrame Frame { get; }
        public bool IsKeyFrame { get; }
    }
}
