#region Using Directives

using System.Threading.Tasks;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Utility;

#endregion

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Interface to the services provided by the media session agent
    /// </summary>
    interface IMediaSessionAgent
    {
        /// <summary>
        /// Gets the media gateway agent configuration
        /// </summary>
        AgentConfiguration Configuration { get; }

        /// <summary>
        /// Release a license allocated by a server for a given session
        /// </summary>
        /// <param name="sessionId">The session id for which the license is released</param>
        /// <param name="licenseKind">The license kind to release</param>
        Task ReleaseLicenseAsync(StringId<SessionId> sessionId, LicenseKind licenseKind);

        /// <summary>
        /// Report the addition of an active server connection through overflowed servers.
        /// </summary>
        /// <param name="streamRequest">The connection stream request.</param>
        /// <param name="sessionId">The session Id.</param>
        /// <returns>A task representing the operation.</returns>
        Task AddServerConnectionAsync(StreamRequest streamRequest, StringId<SessionId> sessionId);

        /// <summary>
        /// Report the removal of an active server connection through overflowed servers.
        /// </summary>
        /// <param name="streamRequest">The connection stream request.</param>
        /// <param name="sessionId">The session Id.</param>
        /// <returns>A task representing the operation.</returns>
        Task RemoveServerConnectionAsync(StreamRequest streamRequest, StringId<SessionId> sessionId);
    }
}
