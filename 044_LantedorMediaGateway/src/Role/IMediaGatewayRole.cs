using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Utility;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Enumerations of the possible license types
    /// </summary>
    [DataContract]
    public enum LicenseKind
    {
        /// <summary>
        /// RTSP
        /// </summary>
        [EnumMember]
        Rtsp,

        /// <summary>
        /// WEB CLIENT
        /// </summary>
        [EnumMember]
        WebClient,
    }

    /// <summary>
    /// Interface to the services provided by the media gateway role.
    /// </summary>
    public interface IMediaGatewayRole
    {
        /// <summary>
        /// Acquires a license for an existing session
        /// </summary>
        /// <param name="agentUri">The uri of the agent requesting the license</param>
        /// <param name="sessionId">The session for which to request the license</param>
        /// <param name="licenseKind">The license kind to acquire.</param>
        /// <returns>A task that can be awaited for a boolean value that is true if the requested license was acquired</returns>
        Task<bool> RequestLicenseAsync(string agentUri, string sessionId, LicenseKind licenseKind);

        /// <summary>
        /// Releases a license for an existing session
        /// </summary>
        /// <param name="agentUri">The uri of the agent releasing the license</param>
        /// <param name="sessionId">The session for which to release the license</param>
        /// <param name="licenseKind">The license kind to release.</param>
        /// <returns>A task that can be awaited for the release operation to complete.</returns>
        Task ReleaseLicenseAsync(string agentUri, string sessionId, LicenseKind licenseKind);
        
        /// <summary>
        /// Logs an arbitrary error into the Directory
        /// </summary>
        /// <param name="agentUri">The uri of the agent generating the event.</param>
        /// <param name="context">The context in which this error occurred.</param>
        /// <param name="message">The error message.</param>
        /// <param name="ex">The text representation of the exception if any.</param>
        /// <returns>Awaitable task.</returns>
        Task LogHealthEventAsync(string agentUri, string context, string message, string ex);
        
        /// <summary>
        /// Clears a specific error from the directory health logs.
        /// </summary>
        /// <param name="agentUri">The uri of the agent clearing the log.</param>
        /// <param name="context">The context in which this error occurred.</param>
        /// <returns>Awaitable task.</returns>
        Task ClearHealthEventAsync(string agentUri, string context);

        /// <summary>
        /// Gets the next available address.
        /// </summary>
        /// <returns>An ip address</returns>
        Task<IPAddress> GetNextAvailableAddressAsync();

        /// <summary>
        /// Releases an address.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>Awaitable task.</returns>
        Task ReleaseAddressAsync(IPAddress address);

        /// <summary>
        /// Notifies the role that a local server is currently listening for incoming requests.
        /// </summary>
        /// <param name="agentUri">The uri of the agent notifying the listening state.</param>
        /// <param name="endPoints">The endpoints</param>
        /// <returns>Awaitable task.</returns>
        Task SetServerListeningAsync(string agentUri, AgentIpEndPoints endPoints);

        /// <summary>
        /// Adds a remote hosted overflow connect to count within this server.
        /// </summary>
        /// <param name="agentUri">The uri of the agent notifying the active overflow connection.</param>
        /// <param name="streamRequest">The stream request.</param>
        /// <param name="sessionId">The session id</param>
        /// <returns>Awaitable task.</returns>
        Task<bool> AddServerConnectionAsync(string agentUri, StreamRequest streamRequest, string sessionId);

        /// <summary>
        /// Removes a remote hosted overflow connect to count within this server.
        /// </summary>
        /// <param name="agentUri">The uri of the agent notifying the active overflow connection removal.</param>
        /// <param name="streamRequest">The stream request.</param>
        /// <param name="sessionId">The session id</param>
        /// <returns>Awaitable task.</returns>
        Task RemoveServerConnectionAsync(string agentUri, StreamRequest streamRequest, string sessionId);
        
        /// <summary>
        /// Verifies if the request must be redirected to another strreaming agent/server.
        /// </summary>
        /// <param name="agentUri">The agent uri</param>
        /// <param name="addressFamily">The address family used by client to connect. <see cref="AddressFamily.InterNetwork"/> or <see cref="AddressFamily.InterNetworkV6"/></param>
        /// <param name="protocol">The protocol used to connect</param>
        /// <param name="cameraId">The camera guid.</param>
        /// <param name="streamUsage">The stream usage</param>
        /// <returns>A list of reachable endpoints or nothing if redirection is not required.</returns>
        Task<AgentIpEndPoints> VerifyRequestRedirectionAsync(
                                                    string agentUri,
                                                    AddressFamily addressFamily, 
                                                    CommunicationProtocol protocol, 
                                                    Guid? cameraId,
                                                    RequestedStreamUsage streamUsage);
    }
}
