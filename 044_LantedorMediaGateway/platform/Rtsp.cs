// The RTSP types that only the Media Gateway calls, written from its calls.
using System;
using System.Globalization;

namespace Lantedor.Net.Streaming.Rtsp
{
    /// <summary>Makes the stream URIs of a server's requests as the given type (kept by the server for its owner).</summary>
    public class RtspUriBuilder<T> where T : Uri
    {
    }

    /// <summary>Interleaved data ($ channel) a client sent on the RTSP connection; its buffer goes back to the pool once read.</summary>
    public class RtspInterleaved : RtspMessage
    {
        public RtspInterleaved(byte channel, Lantedor.Memory.IBuffer buffer)
        {
            Channel = channel;
            Buffer = buffer;
        }

        public byte Channel { get; }
        public Lantedor.Memory.IBuffer Buffer { get; }

        public override string FirstLine => "$" + Channel;

        public void Release()
        {
            Buffer?.Release();
        }
    }
}
