/*
 * Maintains the set of IP addresses of the servers that host web application roles, built from
 * datastore entities and kept current as they change. OnInitialize starts a prefetch that queries
 * web server applications and servers, resolves each role's server addresses and publishes the
 * result. Entity added, invalidated and removed notifications then update a per-role address map
 * under a shared lock. Each path ends in ApplyKnownAddressesChange, which flattens the map and
 * raises AddressChangeDetected only when the distinct address set differs from the last one.
 * GetAllowedAddressesAsync waits for the prefetch, then returns a copy of that set.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Net;
using Lantedor.Sentinel.Common.Config;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.ServiceModel.GSpot;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
using Lantedor.Synergis.Routables.Events;
using Lantedor.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Autorouted service that detects web role changes and send notifications with the registered server IP addresses.
    /// </summary>
    public class WebRoleEndPointsDetector : LantedorService, IWebRoleEndPointsDetector
    {
        #region Statics

        /// <summary>
        /// This service's default ID when starting the directory.
        /// </summary>
        public const string ServiceDefaultId = "WebRoleDetector";

        #endregion Statics

        #region Events

        /// <summary>
        /// Event raised when the web role IP addresses are changing. The event argument contains the new web role IP address list.
        /// </summary>
        public event EventHandler<AddressChangeEventArgs> AddressChangeDetected;

        #endregion Events

        #region Fields

        private readonly IDatastoreProxy m_proxy;
        /// <summary>
        /// Flattened, de-duplicated addresses last published. Only ApplyKnownAddressesChange
        /// replaces them, and GetAllowedAddressesAsync hands out copies.
        /// </summary>
        private readonly List<IPAddress> m_knownAddresses = new List<IPAddress>();
        /// <summary>
        /// Resolved addresses keyed by role entity guid, with one key per role tracked as a web
        /// role. RefreshWebRoleServersAsync sets entries, and role removal or a change of role type
        /// drops them.
        /// </summary>
        private readonly Dictionary<Guid, List<IPAddress>> m_knownWebRoles = new Dictionary<Guid, List<IPAddress>>();
        /// <summary>
        /// Guards both collections. Added and invalidated events are processed on fire-and-forget
        /// tasks that can overlap, so every access to the collections in this class happens inside
        /// this lock.
        /// </summary>
        private readonly object m_syncRoot = new object();

        /// <summary>
        /// Null until OnInitialize runs. Before then, GetAllowedAddressesAsync returns the current
        /// list without waiting.
        /// </summary>
        private Task m_prefetchQueryTask;

        #endregion Fields

        #region Construction

        /// <summary>
        /// Creates a new web role IP endpoint detector.
        /// </summary>
        /// <param name="proxy">The synergis datastore.</param>
        public WebRoleEndPointsDetector(IDatastoreProxy proxy)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            m_proxy = proxy;

            // Subscribed at construction, so entity changes that arrive before OnInitialize are
            // processed as well.
            m_proxy.EntityManager.EntityAdded += OnEntityAdded;
            m_proxy.EntityManager.EntityInvalidated += OnEntityInvalidated;
            m_proxy.EntityManager.EntityRemoved += OnEntityRemoved;
        }

        #endregion Construction

        #region Service

        /// <inheritdoc />
        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Kept rather than awaited, so initialization does not block on the datastore queries.
            m_prefetchQueryTask = PrefetchWebRolesAsync();
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            m_proxy.EntityManager.EntityRemoved -= OnEntityRemoved;
            m_proxy.EntityManager.EntityInvalidated -= OnEntityInvalidated;
            m_proxy.EntityManager.EntityAdded -= OnEntityAdded;

            base.OnDispose();
        }

        /// <inheritdoc />
        public async Task<AddressChangeEventArgs> GetAllowedAddressesAsync()
        {
            if (m_prefetchQueryTask != null)
            {
                // Makes an early caller see the addresses from the initial query instead of an
                // empty list.
                await m_prefetchQueryTask;
            }

            lock (m_syncRoot)
            {
                // Copies the list so the caller is not affected by later replacements of the known
                // addresses.
                return new AddressChangeEventArgs(m_knownAddresses.ToList());
            }
        }

        #endregion Service

        #region Implementation

        private void OnEntityAdded(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs e)
        {
            if (e.IsLocalUpdate) return;

            // The handler returns at once. Several events can therefore be processed concurrently,
            // which is why all map access is locked.
            TaskEx.FireAndForget(ProcessEntityAddedAsync(e));
        }

        private void OnEntityInvalidated(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            if (e.IsLocalUpdate) return;

            TaskEx.FireAndForget(ProcessEntityInvalidatedAsync(e));
        }

        private void OnEntityRemoved(object sender, Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityRemovedEventArgs e)
        {
            if (e.IsLocalUpdate) return;
            bool raiseChange = false;

            lock (m_syncRoot)
            {
                // Remove returns false for guids that are not tracked, so removing non-web roles
                // or other entities triggers no recomputation.
                foreach (EventInsertData update in e.Updates)
                {
                    if (update.EntityType == EntityType.Role && m_knownWebRoles.Remove(update.EntityGuid))
                    {
                        ServiceLogger.Debug?.Trace($"{nameof(OnEntityRemoved)} > Role {update.EntityGuid} was removed. Clearing his endpoints");
                        raiseChange = true;
                    }
                }
            }

            if (raiseChange)
            {
                ApplyKnownAddressesChange();
            }
        }

        private async Task ProcessEntityAddedAsync(Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityAddedEventArgs e)
        {
            bool raiseChange = false;

            foreach (EventInsertData update in e.Updates)
            {
                if (update.EntityType == EntityType.Role)
                {
                    // Read from the entity manager. A null result, or a role of another type, is
                    // skipped.
                    IBORole role = m_proxy.EntityManager.GetEntity<IBORole>(update.EntityGuid);

                    if (role?.RoleType == Sentinel.Common.Config.Define.RoleGuids.WebApplication)
                    {
                        ServiceLogger.Debug?.Trace($"{nameof(OnEntityAdded)} > New web role {update.EntityGuid} detected");
                        // Roles in one event are resolved one after another. The change flag is
                        // set even if no address resolved, and ApplyKnownAddressesChange discards
                        // no-op changes.
                        await RefreshWebRoleServersAsync(role);
                        raiseChange = true;
                    }
                }
            }

            if (raiseChange)
            {
                ApplyKnownAddressesChange();
            }
        }

        private async Task ProcessEntityInvalidatedAsync(Synergis.Common.Interfaces.DatastoreProxy.EventArgs.EntityInvalidatedEventArgs e)
        {
            // Roles are collected under the lock, while resolution, which awaits DNS, runs after
            // it, since await is not allowed inside a lock statement.
            List<Guid> rolesToUpdates = new List<Guid>();

            lock (m_syncRoot)
            {
                foreach (EventUpdateData update in e.Updates)
                {
                    if (update.EntityType == EntityType.Role && update.ValidFlag.HasFlag(ValidFlags.Config))
                    {
                        if (m_knownWebRoles.ContainsKey(update.EntityGuid))
                        {
                            // We are not checking if the role is a web role at this point because it could remove his web role status.
                            rolesToUpdates.Add(update.EntityGuid);
                        }
                    }
                    else if (update.EntityType == EntityType.Server)
                    {
                        // A server whose operation or network data changed affects every tracked
                        // role listing it in RoleServers. The deferred query is enumerated by
                        // AddRange while still inside the lock.
                        if (update.ValidFlag.HasFlag(ValidFlags.Operation) || update.ValidFlag.HasFlag(ValidFlags.NetworkProperties))
                        {
                            IEnumerable<Guid> rolesWithUpdatedserver = m_knownWebRoles.Keys
                                .Select(webRoleGuid => new { webRoleGuid, role = m_proxy.EntityManager.GetEntity<IBORole>(webRoleGuid) })
                                .Where(a => a.role != null && a.role.RoleServers.ContainsKey(update.EntityGuid))
                                .Select(a => a.webRoleGuid);

                            rolesToUpdates.AddRange(rolesWithUpdatedserver);
                        }
                    }
                }
            }

            // Distinct because a role can be queued by its own config change and by one or more of
            // its servers in the same event.
            foreach (Guid roleGuid in rolesToUpdates.Distinct())
            {
                IBORole role = m_proxy.EntityManager.GetEntity<IBORole>(roleGuid);
                ServiceLogger.Debug?.Trace($"{nameof(OnEntityInvalidated)} > Role {roleGuid} requires update.");
                // A tracked role that is no longer a web application is dropped. A null role goes
                // to RefreshWebRoleServersAsync, which returns immediately and leaves the old
                // entry in place.
                if (role != null && role.RoleType != Sentinel.Common.Config.Define.RoleGuids.WebApplication)
                {
                    lock (m_syncRoot)
                    {
                        m_knownWebRoles.Remove(roleGuid);
                    }
                    continue;
                }
                await RefreshWebRoleServersAsync(role);
            }

            // Runs whenever any role was queued, including a dropped one; the set comparison
            // suppresses events that change nothing.
            if (rolesToUpdates.Count > 0)
            {
                ApplyKnownAddressesChange();
            }
        }

        private async Task PrefetchWebRolesAsync()
        {
            WFEntityQueryResult results;

            try
            {
                AppFilter filter = new AppFilter();
                filter.InternalEntityTypeFilter.Add(EntityType.Role, ValidFlags.Operation | ValidFlags.Config);
                m_proxy.EntityManager.AddFilter(filter);

                ExternalSystemPageQuery query = new ExternalSystemPageQuery();
                query.ExternalSystemTypes.Add(ExternalSystemType.WebServerApplication);
                query.ValidFlag |= ValidFlags.Operation | ValidFlags.Config;
                // The result guids are each looked up as IBORole and resolved below.
                results = await m_proxy.EntityManager.EntityQueryAsync(query);

                // The result is discarded; the query is only awaited for its effect on the entity
                // manager before server entities are read.
                await m_proxy.EntityManager.EntityQueryAsync(new EntityPageQuery()
                {
                    EntityTypes =
                    {
                            EntityType.Server
                    },
                    ValidFlag = ValidFlags.AllProperties
                });
            }
            catch (Exception ex)
            {
                ServiceLogger.Warning?.Trace(ex, "Could not run the prefetch query...");
                // No publish happens on failure, so the known addresses stay as the entity events
                // left them, possibly empty.
                return;
            }

            foreach (Guid resultGuid in results.Results)
            {
                await RefreshWebRoleServersAsync(m_proxy.EntityManager.GetEntity<IBORole>(resultGuid));
            }

            // Called once after all roles, so the initial set yields at most one event.
            ApplyKnownAddressesChange();
        }

        private void ApplyKnownAddressesChange()
        {
            List<IPAddress> webRoleEndpoints;

            lock (m_syncRoot)
            {
                webRoleEndpoints = m_knownWebRoles.Values
                    .SelectMany(ips => ips)
                    .Distinct()
                    .ToList();

                // if the change only relates to entities with no link to the web roles in this service, we don't want to batch trigger an event.
                if (webRoleEndpoints.Count == m_knownAddresses.Count && webRoleEndpoints.OrderBy(ip => ip.ToString()).SequenceEqual(m_knownAddresses.OrderBy(ip => ip.ToString())))
                {
                    return;
                }

                m_knownAddresses.Clear();
                m_knownAddresses.AddRange(webRoleEndpoints);
            }

            ServiceLogger.Info?.Trace(
                new TraceEntry("Rebuilded known endpoints, Address change will be raised...")
                    .SetDetailedMessage(webRoleEndpoints.StringJoin("\r\n")));

            // Raised after the lock is released, so subscribers do not run while the lock is held.
            AddressChangeDetected?.Invoke(this, new AddressChangeEventArgs(webRoleEndpoints));
        }

        private async Task RefreshWebRoleServersAsync(IBORole boRole)
        {
            // A null role leaves any existing map entry unchanged.
            if (boRole == null) return;
            List<IPAddress> allEndPoints = new List<IPAddress>();

            foreach (Guid serverGuid in boRole.RoleServers.Keys)
            {
                try
                {
                    // A server that throws is logged and skipped so the others still contribute.
                    // Duplicates across servers are removed later by ApplyKnownAddressesChange.
                    List<IPAddress> endpoints = await ResolveServerEndPointsAsync(serverGuid);
                    allEndPoints.AddRange(endpoints);
                }
                catch (Exception ex)
                {
                    ServiceLogger.Warning?.Trace(ex, $"{nameof(RefreshWebRoleServersAsync)} > Couldn't resolve server {serverGuid}'s end points...");
                }
            }

            lock (m_syncRoot)
            {
                // Replaces the whole entry, so addresses of servers no longer on the role
                // disappear. A role with no resolved addresses stays tracked with an empty list.
                m_knownWebRoles[boRole.EntityGuid] = allEndPoints;
                ServiceLogger.Info?.Trace(
                    new TraceEntry($"{nameof(RefreshWebRoleServersAsync)} > Setting web role {boRole.EntityGuid}...")
                        .SetDetailedMessage($"Web role endpoints are:\r\n\t{allEndPoints.StringJoin("\r\n\t")}"));
            }
        }

        private async Task<List<IPAddress>> ResolveServerEndPointsAsync(Guid serverGuid)
        {
            List<IPAddress> serverEndpoints = new List<IPAddress>();
            IBOServer server = m_proxy.EntityManager.GetEntity<IBOServer>(serverGuid);
            // An unknown server yields no addresses rather than an error.
            if (server == null) return serverEndpoints;

            serverEndpoints.AddRange(server.PrivateAddresses.Select(a => a.IPAddress));

            // Takes both the IPv4 and the IPv6 string of each network interface, so an interface
            // missing one of them yields an entry that fails to parse below.
            List<string> networkIPStrings = server.NetworkInterfaces
                .SelectMany(network => new[] { network.IPv4, network.IPv6 })
                .ToList();

            ServiceLogger.Debug?.Trace(
                new TraceEntry($"Parsing ips for server {serverGuid}.")
                    .SetDetailedMessage(networkIPStrings.StringJoin(" | ")));

            foreach (string networkIP in networkIPStrings)
            {
                try
                {
                    // Parse throws on null or malformed text. Each failure is logged and the
                    // remaining strings are still tried.
                    serverEndpoints.Add(IPAddress.Parse(networkIP));
                }
                catch (Exception ex)
                {
                    ServiceLogger.Warning?.Trace(ex, $"Could not parse ip {networkIP} for server {serverGuid}. We may not allow cross origin requests from that web role.");
                }
            }

            if (!string.IsNullOrEmpty(server.PublicEndPoint))
            {
                // The public endpoint is first read as an IP endpoint; otherwise it is treated as
                // a host name and resolved through DNS.
                if (IpEndPointHelpers.TryParse(server.PublicEndPoint, out IPEndPoint publicIPEndPoint))
                {
                    serverEndpoints.Add(publicIPEndPoint.Address);
                }
                else
                {
                    try
                    {
                        IPAddress[] addresses = await Dns.GetHostAddressesAsync(server.PublicEndPoint);
                        serverEndpoints.AddRange(addresses);
                    }
                    catch (SocketException)
                    {
                        // Only SocketException is handled here. Any other exception propagates to
                        // RefreshWebRoleServersAsync, which then drops every address collected for
                        // this server.
                        ServiceLogger.Debug?.Trace($"{nameof(ResolveServerEndPointsAsync)} > '{server.PublicEndPoint}' is not a valid host name");
                    }
                }
            }

            return serverEndpoints;
        }

        #endregion Implementation

        #region Locator

        /// <summary>
        /// Returns the service's Uri.
        /// </summary>
        public static string GetServiceUri(Guid serverId)
        {
            // Builds the service URI from the server id, a fixed role name and ServiceDefaultId.
            return GSpotProtocol.CreateUri(serverId, "MediaGatewayRole", ServiceDefaultId);
        }

        #endregion
    }
}
