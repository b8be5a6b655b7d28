#region Using Directives

using System;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net.Streaming.Rtsp.Header;

#endregion

namespace Lantedor.Media.Gateway.Source.Writers
{
    /// <summary>
    /// Interface for an object that handles generically <see cref="StreamableContent"/>.
    /// </summary>
    interface IStreamWriter : IDisposable
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IStreamWriter"/> is started.
        /// </summary>
        bool Started { get; set; }

        /// <summary>
        /// Gets the transport (for RTSP purposes)
        /// </summary>
        RtspHeaderTransport Transport { get; }

        /// <summary>
        /// Gets the unique id of this instance.
        /// </summary>
        GuidId<IStreamWriter> UniqueId { get; }

        /// <summary>
        /// Called whenever a data channel was dropped.
        /// </summary>
        event EventHandler OnChannelDropped;

        /// <summary>
        /// Adds a sessionId to this instance.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The number of sessions associated with this media source.</returns>
        uint AddRef(StringId<SessionId> sessionId);

        /// <summary>
        /// Releases the specified sessionId.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The number of sessions associated with this media source.</returns>
        uint Release(StringId<SessionId> sessionId);

        /// <summary>
        /// Enqueues the specified streamable.
        /// </summary>
        /// <param name="streamable">The streamable.</param>
        void Enqueue(StreamableContent streamable);

        /// <summary>
        /// Gets the status of this stream writer
        /// </summary>
        /// <param name="tabCount">Number of preceding tabs (\t)</param>
        /// <returns>Human readable of the current stream writer status</returns>
        string GetStatus(int tabCount);
    }
}
