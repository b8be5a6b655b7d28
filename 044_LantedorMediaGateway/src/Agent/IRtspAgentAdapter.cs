using System;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Interface of the media gateway adapter.
    /// </summary>
    interface IRtspAgentAdapter : IDisposable
    {
        /// <summary>
        /// Called when a session has terminated for reasons unrelated to the communications port
        /// </summary>
        event EventHandler<EventArgs<StringId<SessionId>>> StreamEnd;

        /// <summary>
        /// Gets the listening rtsp port.
        /// </summary>
        int ListenPort { get; }
    }
}
