using System;
using Lantedor.Memory;

namespace StretchSDKWrapper
{
    /// <summary>The frame half of the stream channel: copies an SDK frame into a pooled buffer for the receiver.</summary>
    public partial class StretchSDKStreamChannel
    {
        private readonly IBufferPool m_pool;

        public StretchSDKStreamChannel(IBufferPool pool, IFrameReceiver frameReceiver)
        {
            m_pool = pool;
            m_frameReceiver = frameReceiver;
        }

        public void StartStreaming() { m_fStream = true; }

        public void StopStreaming() { m_fStream = false; }

        void CloseStream()
        {
            m_fStream = false;
            m_frameReceiver = null;
        }

        /// <summary>The channel owns the SDK buffer once this returns: it is copied and given back.</summary>
        internal unsafe void ProcessFrame(_sdvr_av_buffer_t* h264Buffer, uint streamKey)
        {
            {
                byte* payload = null;
                uint size = 0;
                IFrameReceiver receiver = m_frameReceiver;
                if (Module1.sdvr_av_buf_payload(h264Buffer, &payload, &size) == 0 && size > 0 && receiver != null)
                {
                    IBuffer frame = m_pool.GetBuffer((int)size, "StretchSDKStreamChannel");
                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)payload, frame.Data, frame.DataOffset, (int)size);
                    frame.FrameTime = DateTime.UtcNow;
                    receiver.ReceiveFrame(frame, streamKey);
                }
            }
            // Released only once the copy went through: a throw above leaves it to processFrame.
            StretchSDKWrapper.Instance.ReleaseFrame(h264Buffer);
        }
    }
}
