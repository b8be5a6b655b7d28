using System;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Interface of the media gateway rest adapter.
    /// </summary>
    interface IRestAgentAdapter : IDisposable
    {
        /// <summary>
        /// Gets the listening tx port.
        /// </summary>
        int ListenPort { get; }

        /// <summary>
        /// Gets the root url.
        /// </summary>
        string Root { get; }
    }
}
