/*
 * Wraps a datastore proxy session for the media gateway agent. The constructor starts logon and
 * user loading in the background and exposes that work as Initialization, which callers must await
 * before authorizing users. Allowed users are indexed by lower-cased name so lookups ignore case,
 * and their stored passwords are read from the role entity. Other members look up servers, cameras
 * and users through the proxy's entity manager, several of them on the thread pool, and the
 * proxy's log-off is re-raised as LoggedOff. Disposing logs off and disposes the wrapped proxy, so
 * this object owns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Role;
using Lantedor.Platform.Common.Application;
using Lantedor.Platform.Common.WebTokenIssuer;
using Lantedor.Platform.Interfaces.Security;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Security;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Tasks;

namespace Lantedor.Media.Gateway.Agent
{
    internal class MediaGatewayAgentProxy : Loggable, IMediaGatewayAgentProxy
    {
        private readonly IDatastoreProxy m_proxy;
        private readonly Guid m_serverGuid;
        private IBORole m_roleBusinessObject;
        /// <summary>
        /// Maps lower-cased user name to user Guid. It is filled only by InitializeAsync, so it
        /// stays empty until initialization completes, and GetUserId returns false until then.
        /// </summary>
        private readonly Dictionary<string, Guid> m_allowedUsers;

        public event EventHandler LoggedOff;
        public Guid ApplicationGuid => m_proxy.ApplicationGuid;
        public Task Initialization { get; }
        public bool IsLoggedOn => m_proxy.IsLoggedOn;
        public Guid LocalNetwork
        {
            get
            {
                var server = m_proxy.EntityManager.GetEntity<IBOServer>(m_serverGuid);
                // The first listed parent network is taken as local; First throws when the server
                // has no parent network.
                return server.ParentNetworks.First();
            }
        }
        public IDatastoreProxy Proxy => m_proxy;

        public MediaGatewayAgentProxy(IDatastoreProxy proxy, string directory, ILoginCredential cred, Guid roleEntityGuid, Guid serverGuid, List<Guid> allowedUsers)
        {
            m_proxy = proxy;
            m_serverGuid = serverGuid;
            m_proxy.LoggedOff += OnLogOff;
            m_allowedUsers = new Dictionary<string, Guid>();
            // Not awaited here: failures of logon, role lookup or the user query surface when
            // Initialization is awaited.
            Initialization = InitializeAsync(directory, cred, roleEntityGuid, allowedUsers);
        }

        protected override void OnDispose()
        {
            // Unsubscribing before LogOff keeps this object from forwarding any LoggedOff raised
            // by its own log-off during disposal.
            m_proxy.LoggedOff -= OnLogOff;
            m_proxy.LogOff();
            m_proxy.Dispose();
            base.OnDispose();
        }

        public string GetName(Guid entityId)
        {
            // Returns an empty string for an unknown entity, unlike GetServerName, which returns
            // null.
            return m_proxy.EntityManager.GetEntity<IBOEntity>(entityId)?.Name ?? string.Empty;
        }

        /// <summary>
        /// Helper function to fetch a server name.
        /// </summary>
        /// <param name="serverId">The server id to be retrieved.</param>
        /// <returns>The server name.</returns>
        public string GetServerName(Guid serverId)
        {
            string serverName = null;
            // Returns null without touching the entity manager when the session is not logged on.
            if (m_proxy != null && m_proxy.IsLoggedOn)
            {
                var server = m_proxy.EntityManager.GetEntity<IBOServer>(serverId);
                serverName = server?.Name;
            }
            return serverName;
        }

        public Task<Synergis.Common.Interfaces.DatastoreProxy.AsyncResults.ReportQueryAsyncResult> ReportQueryAsync(Sentinel.Common.Interfaces.ReportQuery.IReportQuery reportQuery)
        {
            // Each report query waits at most 30 seconds and cannot be cancelled by the caller.
            return m_proxy.ReportManager.QueryAsync(reportQuery, TimeSpan.FromSeconds(30), CancellationToken.None);
        }

        public bool GetUserId(string userName, out Guid userId)
        {
            // Lower-casing the input matches the keys stored lower-cased at initialization, so
            // "Operator" and "operator" find the same user.
            return m_allowedUsers.TryGetValue(userName.ToLowerInvariant(), out userId);
        }

        public bool GetUserPassword(string userName, out string password)
        {
            // The role entity is set only after InitializeAsync succeeds, so calling this before
            // Initialization completes throws.
            if (m_roleBusinessObject == null)
            {
                const string message = "BORole was not initialized. Cannot authorize users. Initialization was not awaited or failed.";
                Logger.TraceError(message);
                throw new InvalidOperationException(message);
            }

            if (!m_allowedUsers.TryGetValue(userName.ToLowerInvariant(), out Guid userId))
            {
                Logger.TraceInformation("Credentials for user {0} could not be found.", userName);
                password = null;
                return false;
            }

            var credentials = m_roleBusinessObject.GetPrivateValue(userId.ToString());
            // A user with no stored private value is treated as having an empty password, and the
            // call still succeeds.
            if (credentials == null)
            {
                password = string.Empty;
                return true;
            }

            var strPtr = IntPtr.Zero;
            try
            {
                // The secure value is copied into unmanaged memory so it can be read as a string.
                // The finally block zeroes and frees that buffer even if reading throws.
                strPtr = Marshal.SecureStringToGlobalAllocUnicode(credentials);
                password = Marshal.PtrToStringUni(strPtr);
                return true;
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(strPtr);
            }
        }

        public async Task<TimeSpan> GetUserArchiveViewingLimitationAsync(Guid userId)
        {
            // The entity lookup runs on the thread pool. An unknown user fails the task rather
            // than yielding a default limitation.
            var limitation = await Task.Run(() =>
            {
                var user = m_proxy.EntityManager.GetEntity<IBOUser>(userId);
                if (user == null)
                {
                    throw new Exception($"Unable to get Archive viewing limitation for user {userId}");
                }
                return user.ArchiveViewingLimitation;
            }).ConfigureAwait(false);
            return limitation;
        }

        public IEnumerable<IPAddress> GetServerPrivateIpAddresses(Guid serverGuid)
        {
            var ipAddresses = new List<IPAddress>();
            var server = Proxy.EntityManager.GetEntity<IBOServer>(serverGuid);
            if (server != null)
            {
                // Each interface contributes its IPv4 and IPv6 strings, and empty ones are dropped
                // before parsing.
                var addresses = server.NetworkInterfaces.SelectMany(network => new[] {network.IPv4, network.IPv6}).Where(s => !string.IsNullOrEmpty(s)).ToList();
                Logger.Debug?.Trace(new TraceEntry($"Parsing ips for server {serverGuid}.").SetDetailedMessage(addresses.StringJoin(" | ")));

                foreach (var address in addresses)
                {
                    try
                    {
                        // An entry that cannot be parsed is logged and skipped, so the result
                        // holds only parsed addresses. An unknown server yields an empty list.
                        ipAddresses.Add(IPAddress.Parse(address));
                    }
                    catch (Exception e)
                    {
                        Logger.Warning?.Trace(e, $"Could not parse ip {address} for server {serverGuid}. The MediaGateway may not listen on that IP.");
                    }
                }
            }
            return ipAddresses;
        }

        public async Task<string> GetCameraExportStreamIdAsync(Guid cameraId, Guid subnetId)
        {
            var result = await Task.Run(() =>
            {
                var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(cameraId);
                if (camera != null)
                {
                    // Single throws unless the camera has exactly one unicast video export stream
                    // for the subnet, and that exception fails the returned task.
                    return camera.GetStreams(subnetId, StreamUsage.Export).Get(Lantedor.Sentinel.Common.Config.Enumerations.StreamingType.Video, StreamingMode.Unicast).Single();
                }
                Logger.Warning?.Trace($"The camera for ID {cameraId} could not be retrieved. This will seriously impair the user's ability to export.");
                return null;
            }).ConfigureAwait(false);
            return result;
        }

        public async Task<string> GetCameraNameAsync(Guid cameraId)
        {
            var result = await Task.Run(() =>
            {
                var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(cameraId);
                return camera?.Name;
            }).ConfigureAwait(false);
            return result;
        }

        private async Task InitializeAsync(string directory, ILoginCredential cred, Guid roleEntityGuid, List<Guid> allowedUsers)
        {
            // Any result other than Success throws, which faults Initialization.
            var logonResult = await m_proxy.Login.LogOnAsync(-1, directory, cred);

            if (logonResult != LogonResult.Success)
            {
                throw new Exception($"Could not logon to directory {directory}: {logonResult}");
            }

            Logger.TraceInformation("Proxy logged on.");

            var query = new EntityGuidQuery();

            foreach (var id in allowedUsers)
            {
                query.AddQuery(id, EntityType.User);
            }

            // Fetches all allowed users in one batch ahead of the per-user GetEntity calls below.
            await m_proxy.EntityManager.EntityQueryAsync(query);

            m_roleBusinessObject = m_proxy.EntityManager.GetEntity<IBORole>(roleEntityGuid);
            if (m_roleBusinessObject == null)
            {
                throw new Exception($"Could not get BORole for {roleEntityGuid}");
            }

            foreach (var allowedUser in allowedUsers)
            {
                var user = m_proxy.EntityManager.GetEntity<IBOUser>(allowedUser);
                if (user != null)
                {
                    // Users that are not found are skipped. If two names match after lower-casing,
                    // the later Guid overwrites the earlier one.
                    m_allowedUsers[user.Name.ToLowerInvariant()] = allowedUser;
                }
            }
        }

        private void OnLogOff(object sender, LoggedOffEventArgs e)
        {
            // Re-raises the event with this object as sender and empty arguments, dropping the
            // proxy's event details.
            LoggedOff?.Invoke(this, EventArgs.Empty);
        }
    }
}
