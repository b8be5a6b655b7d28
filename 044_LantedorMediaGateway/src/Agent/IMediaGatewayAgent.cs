#region Using Directives

using System;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Role;

#endregion

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Enumeration of possible states for the service.
    /// </summary>
    // ReSharper disable once CA1027
    public enum ServerState
    {
        /// <summary>
        /// The service is shutdown
        /// </summary>
        Shutdown,

        /// <summary>
        /// The directory does not use a valid server version.
        /// </summary>
        WrongServerVersion,

        /// <summary>
        /// The server is disconnected from a Directory
        /// </summary>
        WaitingForDirectoryConnection,

        /// <summary>
        /// The server is starting up
        /// </summary>
        Starting,

        /// <summary>
        /// The server is up and running
        /// </summary>
        Listening,

        /// <summary>
        /// The server is disposed
        /// </summary>
        Disposed
    }

    /// <summary>
    /// Main service interface to implement by the gateway agent
    /// </summary>
    public interface IMediaGatewayAgent : IDisposable
    {
        /// <summary>
        /// Gets the state of the agent
        /// </summary>
        /// <returns>An enumeration value corresponding to the current state of the agent</returns>
        Task<ServerState> GetStateAsync();

        /// <summary>
        /// Event triggered when the server state changes
        /// </summary>
        event EventHandler<StateChangeEventArgs> StateChanged;

        /// <summary>
        /// Initialize the gateway agent
        /// </summary>
        /// <param name="config">The configuration object used to initialize the agent</param>
        Task InitializeAsync(AgentConfiguration config);

        /// <summary>
        /// Initialize the client interface of the role on the server
        /// </summary>
        /// <param name="gatewayRole">The interface to the role</param>
        void RegisterRole(IMediaGatewayRole gatewayRole);

        /// <summary>
        /// Get the status of the agent
        /// </summary>
        /// <returns>The status of the agent</returns>
        Task<string> GetAgentStatusAsync();
    }
}
