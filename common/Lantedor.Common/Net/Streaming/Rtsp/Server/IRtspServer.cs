using System;

namespace Lantedor.Net.Streaming.Rtsp.Server
{
    /// <summary>An RTSP server: requests arrive through <see cref="MessageReceived"/>, with the connection that answers them as sender.</summary>
    public interface IRtspServer : IDisposable
    {
        bool IsAuthenticationEnabled { get; set; }

        event EventHandler<RtspMessageReceivedEventArgs> MessageReceived;

        /// <summary>A client's sessions ended with its connection.</summary>
        event EventHandler<RtspStreamEndArgs> StreamEnd;
    }
}
