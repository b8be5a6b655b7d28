using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Lantedor.Platform.Security;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Media gateway agent proxy interface.
    /// </summary>
    public interface IMediaGatewayAgentProxy: IDisposable
    {
        /// <summary>
        /// Raised when the proxy is logged off from the directory
        /// </summary>
        event EventHandler LoggedOff;

        /// <summary>
        /// Gets the application guid
        /// </summary>
        Guid ApplicationGuid { get; }

        /// <summary>
        /// Gets the Task that completes when the directory client have finished its initialization
        /// </summary>
        Task Initialization { get; }

        /// <summary>
        /// Gets a value indicating whether the directory service is up and running
        /// </summary>
        bool IsLoggedOn { get; }

        /// <summary>
        /// Return the name of the entity (Server, Camera, User, ...).
        /// </summary>
        /// <param name="entityId">Unique Id of an entity.</param>
        /// <returns>Name of the requested entity.</returns>
        string GetName(Guid entityId);

        /// <summary>
        /// Gets the guid of the local network.
        /// </summary>
        Guid LocalNetwork { get; }

        /// <summary>
        /// Gets the datastore proxy for directory access.
        /// </summary>
        IDatastoreProxy Proxy { get; }

        /// <summary>
        /// Gets the user guid for a given user name.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="userId">The user identifier.</param>
        /// <returns>True if the user name exists, false otherwise.</returns>
        bool GetUserId(string userName, out Guid userId);

        /// <summary>
        /// Gets the password of the specified user
        /// </summary>
        /// <param name="userName">The user name</param>
        /// <param name="password">The user password</param>
        /// <returns>True if the requested user exists, false otherwise</returns>
        bool GetUserPassword(string userName, out string password);

        /// <summary>
        /// Gets the server name
        /// </summary>
        /// <param name="serverId">The server Id</param>
        /// <returns>The server name</returns>
        string GetServerName(Guid serverId);

        /// <summary>
        /// Sends a report query to the directory for processing.
        /// </summary>
        /// <param name="reportQuery">The query to execute.</param>
        /// <returns>An async result that can be awaited for the report query results.</returns>
        Task<ReportQueryAsyncResult> ReportQueryAsync(IReportQuery reportQuery);

        /// <summary>
        /// Returns the camera name.
        /// </summary>
        /// <param name="cameraId">Camera unique id.</param>
        /// <returns>The camera name.</returns>
        Task<string> GetCameraNameAsync(Guid cameraId);

        /// <summary>
        /// Retrieve the stream id for a given camera id.
        /// </summary>
        /// <param name="cameraId">The camera id</param>
        /// <param name="subnetId">The subnet id</param>
        /// <returns>The export stream id.</returns>
        Task<string> GetCameraExportStreamIdAsync(Guid cameraId, Guid subnetId);

        /// <summary>
        /// Returns the archive viewing limitation for a given user.
        /// </summary>
        /// <param name="userId">The user unique id.</param>
        /// <returns>The limitation.</returns>
        Task<TimeSpan> GetUserArchiveViewingLimitationAsync(Guid userId);

        /// <summary>
        /// Gets the private IP address(es) of specified role/agent guid.
        /// </summary>
        /// <param name="serviceDomainServerGuid">The role/agent guid.</param>
        /// <returns> 
        /// a list of private IP addresses.
        /// </returns>
        IEnumerable<IPAddress> GetServerPrivateIpAddresses(Guid serviceDomainServerGuid);
    }
}
