using System;

namespace Lantedor.Net.Streaming.Rtsp.Requests
{
    /// <summary>A SETUP request; its Transport field says how the client takes the stream.</summary>
    public class RtspSetupRequest : RtspRequest
    {
        public RtspSetupRequest(Uri url)
            : base(RtspMethodTypes.Setup, url)
        {
        }
    }
}
