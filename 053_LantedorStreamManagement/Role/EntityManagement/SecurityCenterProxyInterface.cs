/*
 * Answers the role's configuration queries from what it is handed: the Directory proxy, role id
 * and certificate given at construction, and a data access layer that only arrives later through
 * SetDataAccess. Start, or BeginStart with EndStart, moves the shared status to Running and
 * announces it through StatusUpdated. Dispose sets the status back to Stopped without raising any
 * event. Certificate lookups read the Directory's server entity, and subnet lookups scan the
 * stored IP ranges. Server lists given to UpdateServers are passed straight on to
 * LantedorServerUpdated listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Lantedor.Concurrency;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Extensions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.StreamManagement.Role.EntityManagement
{
    /// <summary>
    /// The role's view of the Directory (the "Security Center" proxy): the role's own certificate,
    /// the certificates of servers and owners, the subnet an address belongs to (from the stored
    /// IP ranges of the networks) and the servers' versions. Configuration changes of the
    /// Directory's entities come through its events. The Directory stand-in holds no network or
    /// route, so here the events stay quiet.
    /// </summary>
    internal class SecurityCenterProxyInterface : IStaticConfigurationProvider
    {
        /// <summary>
        /// May be null: every use goes through a null-conditional, and Start reports that entity
        /// synchronization is off when it is.
        /// </summary>
        private readonly IDatastoreProxy m_proxy;
        /// <summary>
        /// Null until SetDataAccess is called; while it stays null, GetRelatedSubnet returns
        /// Guid.Empty for every address.
        /// </summary>
        private IDataAccess m_dataAccess;
        /// <summary>
        /// Each transition builds a new ProviderStatus instead of changing the current one, so a
        /// status already handed out through CurrentState or StatusUpdated is not altered by later
        /// transitions.
        /// </summary>
        private IStaticConfigurationProviderStatus m_state = new ProviderStatus(MediaRouterComponentState.Stopped, "Not started");

        public SecurityCenterProxyInterface(IDatastoreProxy proxy, Guid roleId, X509Certificate2 roleCertificate)
        {
            m_proxy = proxy;
            RoleId = roleId;
            RoleCertificate = roleCertificate;
        }

        public event EventHandler<EntityUpdatedEventArgs<LantedorServer>> LantedorServerUpdated;
        public event EventHandler<EntityUpdatedEventArgs<NetworkRoute>> NetworkRouteUpdated;
        public event EventHandler<EntityUpdatedEventArgs<Subnet>> SubnetUpdated;
        public event EventHandler<EntityUpdatedEventArgs<StreamLocator>> StreamLocatorUpdated;
        public event EventHandler<EntityRemovedEventArgs<Guid>> LantedorServerRemoved;
        public event EventHandler<EntityRemovedEventArgs<Guid>> NetworkRouteRemoved;
        public event EventHandler<EntityRemovedEventArgs<Guid>> SubnetRemoved;
        public event EventHandler<EntityRemovedEventArgs<Guid>> StreamSourceRemoved;
        public event EventHandler<Lantedor.EventArgs<IStaticConfigurationProviderStatus>> StatusUpdated;
        public event EventHandler<EntityRemovedEventArgs<Guid>> StreamOwnerRemoved;
        public event EventHandler<Lantedor.EventArgs<IList<string>>> InvalidNetworkDetectionChange;

        public IStaticConfigurationProviderStatus CurrentState
        {
            get { return m_state; }
        }

        public Guid RoleId { get; private set; }

        public X509Certificate2 RoleCertificate { get; private set; }

        public void Start()
        {
            // Can be called more than once: each call builds a fresh status and raises
            // StatusUpdated again, even when nothing changed.
            m_state = new ProviderStatus(MediaRouterComponentState.Running, m_proxy == null ? "No Directory connection (entity synchronization off)" : "Running");
            StatusUpdated?.Invoke(this, new Lantedor.EventArgs<IStaticConfigurationProviderStatus>(m_state));
        }

        public IAsyncResult BeginStart(AsyncCallback callback, object state)
        {
            var result = new AsyncResult(callback, state);
            // Start runs on the thread pool. Any exception it throws, including one from a
            // StatusUpdated handler, is handed to result.Complete rather than escaping the task.
            Task.Run(() =>
            {
                try
                {
                    Start();
                }
                catch (Exception ex)
                {
                    result.Complete(ex);
                    // Returning here keeps Complete from being called a second time with null
                    // after a failure.
                    return;
                }
                result.Complete(null);
            });
            return result;
        }

        /// <summary>
        /// An IAsyncResult that did not come from BeginStart fails the cast with
        /// InvalidCastException.
        /// </summary>
        public void EndStart(IAsyncResult result)
        {
            ((AsyncResult)result).EndInvoke();
        }

        /// <summary>The network whose stored IP ranges hold the address; Guid.Empty when none does.</summary>
        public Task<Guid> GetRelatedSubnet(IPAddress address)
        {
            return Task.Run(() =>
            {
                if (address == null || m_dataAccess == null)
                    return Guid.Empty;
                // Ranges are checked in the order GetAll yields them and the first match wins, so
                // overlapping ranges resolve to whichever comes first.
                foreach (var range in m_dataAccess.IpRange.GetAll())
                {
                    IPAddress from, to;
                    if (IPAddress.TryParse(range.IpFrom, out from) && IPAddress.TryParse(range.IpTo, out to)
                        && from.AddressFamily == address.AddressFamily && address.CompareTo(from) >= 0 && to.CompareTo(address) >= 0)
                        return range.Subnet;
                }
                return Guid.Empty;
            });
        }

        public void UpdateServers(IList<LantedorServer> servers)
        {
            // The caller's list is passed on as it is, without filtering; with no subscribers
            // nothing happens.
            LantedorServerUpdated?.Invoke(this, new EntityUpdatedEventArgs<LantedorServer>(servers));
        }

        public void SetDataAccess(IDataAccess dataAccess)
        {
            m_dataAccess = dataAccess;
        }

        /// <summary>The entity's certificate (base 64) as the Directory holds it; empty for an entity that holds none.</summary>
        public string GetCertificate(Guid entityId)
        {
            // A missing proxy, a null entity or a null certificate all end in the empty string.
            return m_proxy?.EntityManager.GetEntity<IBOServer>(entityId)?.Certificate ?? string.Empty;
        }

        public string GetLantedorServerCertificate(Guid serverId)
        {
            return GetCertificate(serverId);
        }

        public string GetStreamOwnerCertificate(Guid streamOwnerId)
        {
            // Stream owners are looked up through the same IBOServer query as servers.
            return GetCertificate(streamOwnerId);
        }

        /// <summary>No federation is configured here: the flow ends with no token.</summary>
        public IEnumerator<IContinuation> GetFederationSecurityToken(Guid federationId, Guid encoderId, bool isPtzAgent)
        {
            yield return new CallFlowReturn(null);
        }

        /// <summary>Every server speaks this platform's version.</summary>
        public Version GetServerVersion(Guid serverId)
        {
            return FeatureVersions.Current;
        }

        public void Dispose()
        {
            // No StatusUpdated is raised here, so listeners keep the last status they were given.
            m_state = new ProviderStatus(MediaRouterComponentState.Stopped, "Stopped");
        }

        private sealed class ProviderStatus : IStaticConfigurationProviderStatus
        {
            public ProviderStatus(MediaRouterComponentState state, string message)
            {
                ProviderStaticConfigurationProviderState = state;
                Message = message;
            }

            public string Message { get; set; }

            public MediaRouterComponentState ProviderStaticConfigurationProviderState { get; set; }

            public bool Equals(IStaticConfigurationProviderStatus other)
            {
                // Equality looks only at the state and the message, and the message is compared
                // ordinally with string ==.
                return other != null && other.ProviderStaticConfigurationProviderState == ProviderStaticConfigurationProviderState && other.Message == Message;
            }
        }
    }
}
