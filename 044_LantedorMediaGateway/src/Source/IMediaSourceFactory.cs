using System;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Factory that dictates how to create <see cref="IMediaSource"/> instances.
    /// </summary>
    interface IMediaSourceFactory : IDisposable
    {
        /// <summary>
        /// Creates an media source for a given RTSP session.
        /// </summary>
        /// <param name="streamRequest">The stream request from an RTSP client.</param>
        /// <returns>An <see cref="IMediaSource"/> instance for the specified RTSP session.</returns>
        IMediaSource CreateMediaSource(StreamRequest streamRequest);
    }
}
