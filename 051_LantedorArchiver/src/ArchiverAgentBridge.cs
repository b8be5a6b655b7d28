/*
 * Stands in front of a replaceable archiver agent: callers use the bridge, which forwards each
 * call to the agent it currently holds and re-raises that agent's events as its own, so
 * subscribers to the bridge keep their handlers when the agent is swapped. SetArchiverAgent first
 * detaches from any earlier agent, then stores the new one and hooks its service-lost notification
 * and nine events; ReleaseArchiverAgent unhooks the same set and clears the field. While no agent
 * is held, every forwarded call and AgentId throw InvalidOperationException, and IsValid and
 * IsRunning return false. Each forward and re-raised event is traced to a logger created per agent
 * id.
 */
using System;
using System.Collections.Generic;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Entities;
using Lantedor.Data;
using Lantedor.Diagnostics.Logging;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.ServiceModel;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Archiver
{
    public class ArchiverAgentBridge : IBridge, IArchiverAgent, IDatabaseManager, IArchiverAgentDebug, IArchiverAgentService, IDisposable
    {
        #region Fields

        /// <summary>
        /// The only link to the current agent; null before SetArchiverAgent, after
        /// ReleaseArchiverAgent and after Dispose.
        /// </summary>
        private IArchiverAgent m_archiveragent;

        #endregion

        #region	Event declaration

        public event EventHandler<AvailableDiskSpaceEventArgs>                  AvailableDiskSpace;
        public event EventHandler<BlockingStateChangedArgs>                     BlockingStateChanged;
        public event EventHandler<DatabaseNotificationEventArgs>                DatabaseNotificationReceived;
        public event EventHandler<DatabaseUsageEventArgs>                       DatabaseUsage;
        public event EventHandler<DeadGhostsFoundEventArgs>                     DeadGhostsFound;
        public event EventHandler<HealthMonitoringArgs>                         HealthMonitoring;
        public event EventHandler<MulticastAssignationEventArgs>                MulticastAssigned;
        public event EventHandler<ServiceLostEventArgs>                         ServiceLost;
        public event EventHandler<StreamRequestFailedEventArgs>                 StreamRequestFailed;
        public event EventHandler<TransferStatusHealthEventArgs>                TransferStatusHealthEvent;

        #endregion

        #region Properties

        /// <summary>
        /// Goes through InternalArchiverAgent, so reading it with no agent set throws instead of
        /// returning an empty Guid.
        /// </summary>
        public Guid AgentId
        {
            get { return InternalArchiverAgent.AgentId; }
        }

        /// <summary>
        /// The null check comes first so that, with no agent held, this returns false instead of
        /// letting InternalArchiverAgent throw.
        /// </summary>
        public bool IsRunning
        {
            get { return ((m_archiveragent != null) && InternalArchiverAgent.IsRunning); }
        }

        public bool IsValid
        {
            get { return m_archiveragent != null; }
        }

        /// <summary>
        /// Guarded accessor used by every forward and hook: it logs a warning and throws
        /// InvalidOperationException when no agent is held.
        /// </summary>
        private IArchiverAgent InternalArchiverAgent
        {
            get 
            {
                if (m_archiveragent == null)
                {
                    Logger.TraceWarning("Internal IArchiverAgent object is null.");
                    throw new InvalidOperationException("Internal IArchiverAgent object is null.");
                }

                return m_archiveragent;
            }
        }

        private bool IsDisposed { get; set; }
        private IInstanceLogger Logger { get; set; }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// Only the logger is set up here; the bridge holds no agent until SetArchiverAgent is
        /// called.
        /// </summary>
        public ArchiverAgentBridge(Guid agentId)
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this, agentId.ToString());
            IsDisposed = false;
        }
        #endregion Constructors

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
        }

        #endregion Dispose

        #region	Event handlers

        /// <summary>
        /// The IsDisposed guard makes a second Dispose a no-op. With disposing true, the agent's
        /// events are unhooked before the logger is disposed, because ReleaseArchiverAgent still
        /// writes a trace through it.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!IsDisposed)
            {
                if (disposing)
                {
                    GC.SuppressFinalize(this);
                    ReleaseArchiverAgent();
                    Logger.Dispose();
                }
            }
            IsDisposed = true;
        }

        /// <summary>
        /// Unlike the other handlers, this one always passes the bridge as sender rather than the
        /// agent's sender.
        /// </summary>
        private void OnServiceLost(object sender, ServiceLostEventArgs args)
        {
            Logger.TraceDebug("{0} Reason: {1}", nameof(OnServiceLost), args.Reason);
            ServiceLost?.Invoke(this, args);
        }
        #endregion Event handlers

        void OnAvailableDiskSpace(object sender, AvailableDiskSpaceEventArgs e)
        {
            Logger.TraceDebug("OnAvailableDiskSpace server:{0} diskName:{1} availableDiskSpace:{2}", e.DataServer, e.DiskName, e.AvailableDiskSpace);

            // A null sender from the agent is replaced by the bridge, so subscribers always get a
            // non-null sender.
            AvailableDiskSpace?.Invoke(sender ?? this, e);
        }

        void OnBlockingStateChanged(object sender, BlockingStateChangedArgs e)
        {
            Logger.TraceDebug("OnBlockingStateChanged agent id:{0}", e.AgentId);

            BlockingStateChanged?.Invoke(sender ?? this, e);
        }

        void OnDatabaseNotificationReceived(object sender, DatabaseNotificationEventArgs e)
        {
            Logger.TraceDebug("OnDatabaseNotificationReceived source:{0} notification:{1}", e.SourceEntity, e.Notification);

            DatabaseNotificationReceived?.Invoke(sender ?? this, e);
        }

        void OnDatabaseUsage(object sender, DatabaseUsageEventArgs e)
        {
            Logger.TraceDebug("OnDatabaseUsage server:{0} database:{1} usage:{2}", e.DataServer, e.DatabaseName, e.DatabaseUsage);

            DatabaseUsage?.Invoke(sender ?? this, e);
        }

        void OnDeadGhostsFound(object sender, DeadGhostsFoundEventArgs e)
        {
            // Building the detailed message joins every collection id into one string, so it is
            // skipped when debug tracing is off. For example, two ids A and B give "Collections:",
            // then "  -A" and "  -B", each on its own line.
            if (Logger.IsDebugEnabled)
            {
                Logger.TraceDebug(new TraceEntry($"{nameof(OnDeadGhostsFound)} Agent={e.AgentId}")
                {
                    DetailedMessage = "Collections:\r\n  -" + string.Join("\r\n  -", e.UnusedGhostCollections)
                });
            }
            // Uses the Raise helper instead of the ?.Invoke pattern that the other handlers use.
            DeadGhostsFound.Raise(sender ?? this, e);
        }

        void OnHealthMonitoring(object sender, HealthMonitoringArgs e)
        {
            Logger.TraceDebug("OnHealthMonitoring message:{0}", e.Message);

            HealthMonitoring?.Invoke(sender ?? this, e);
        }

        void OnMulticastAssigned(object sender, MulticastAssignationEventArgs e)
        {
            Logger.TraceDebug("OnMulticastAssigned Encoder={0} Stream={1} MediaType={2} EndPoint={3}", e.EncoderId, e.StreamId, e.MediaType, e.MulticastEndPoint);

            MulticastAssigned?.Invoke(sender ?? this, e);
        }

        void OnStreamRequestFailed(object sender, StreamRequestFailedEventArgs e)
        {
            Logger.TraceDebug("OnStreamRequestFailed entity:{0} url:{1} reason:{2}", e.EntityGuid, e.Url, e.Reason);

            StreamRequestFailed?.Invoke(sender ?? this, e);
        }

        void OnTransferStatusHealthEvent(object sender, TransferStatusHealthEventArgs e)
        {
            Logger.TraceDebug("OnTransferStatusHealthEvent message:{0}", e.Message);

            TransferStatusHealthEvent?.Invoke(sender ?? this, e);
        }

        public void AssociateWithRole(string roleServiceUri, Guid roleGuid)
        {
            Logger.TraceDebug($"{nameof(AssociateWithRole)} {nameof(roleServiceUri)}: {roleServiceUri} {nameof(roleGuid)}: {roleGuid}");

            InternalArchiverAgent.AssociateWithRole(roleServiceUri, roleGuid);
        }

        public void OnRoleSubscribed()
        {
            Logger.TraceDebug("OnRoleSubscribed");

            InternalArchiverAgent.OnRoleSubscribed();
        }

        /// <summary>
        /// The explicit cast means the held agent must also implement IArchiverAgentDebug;
        /// otherwise this throws InvalidCastException. SetConfiguration needs IDatabaseManager in
        /// the same way.
        /// </summary>
        public void DebugPing(string hostNameOrAddress)
        {
            Logger.TraceDebug("DebugPing host:{0}", hostNameOrAddress);

            ((IArchiverAgentDebug)InternalArchiverAgent).DebugPing(hostNameOrAddress);
        }

        public string DisplayRegionalSettings()
        {
            Logger.TraceDebug("DisplayRegionalSettings");

            return ((IArchiverAgentDebug)InternalArchiverAgent).DisplayRegionalSettings();
        }

        public void Initialize(OmnicastArchiverConfig config, List<Entity> specialEntities)
        {
            Logger.TraceDebug("Initialize");
            
            InternalArchiverAgent.Initialize(config, specialEntities);
        }

        public void ReAnnounceStreams(IEnumerable<Guid> entities)
        {
            Logger.TraceDebug("ReAnnounceStreams");

            InternalArchiverAgent.ReAnnounceStreams(entities);
        }

        public void SetConfiguration(IDatabaseConfiguration databaseConfiguration)
        {
            Logger.TraceDebug("SetConfiguration");

            ((IDatabaseManager)InternalArchiverAgent).SetConfiguration(databaseConfiguration);
        }

        public void UpdateConfig(OmnicastArchiverConfig config)
        {
            Logger.TraceDebug("UpdateConfig");

            InternalArchiverAgent.UpdateConfig(config);
        }

        public void VerifyIfCollectionsEmpty(List<Guid> collectionsToCheck)
        {
            Logger.TraceDebug("VerifyIfCollectionsEmpty");

            InternalArchiverAgent.VerifyIfCollectionsEmpty(collectionsToCheck);
        }

        /// <summary>
        /// Can be called several times: with no agent held, it only logs.
        /// </summary>
        public void ReleaseArchiverAgent()
        {
            Logger.TraceDebug("ReleaseArchiverAgent");

            // Unhooking goes through the same interface casts used in SetArchiverAgent, so each
            // handler comes off the event it was added to.
            if (m_archiveragent != null)
            {
                ((IDatabaseManager)InternalArchiverAgent).AvailableDiskSpace -= OnAvailableDiskSpace;
                InternalArchiverAgent.BlockingStateChanged -= OnBlockingStateChanged;
                ((IDatabaseManager)InternalArchiverAgent).DatabaseNotificationReceived -= OnDatabaseNotificationReceived;
                ((IDatabaseManager)InternalArchiverAgent).DatabaseUsage -= OnDatabaseUsage;
                InternalArchiverAgent.HealthMonitoring -= OnHealthMonitoring;
                InternalArchiverAgent.MulticastAssigned -= OnMulticastAssigned;
                InternalArchiverAgent.TransferStatusHealthEvent -= OnTransferStatusHealthEvent;
                InternalArchiverAgent.StreamRequestFailed -= OnStreamRequestFailed;
                InternalArchiverAgent.DeadGhostsFound -= OnDeadGhostsFound;
                m_archiveragent.UnsubscribeServiceLost<IArchiverAgent>(OnServiceLost);
                // Cleared only after all handlers are removed, because the unsubscribe lines read
                // the agent through InternalArchiverAgent, which throws once the field is null.
                m_archiveragent = null;
            }
        }
        /// <summary>
        /// Passing null releases the current agent and leaves the bridge with none. Passing the
        /// agent already held unhooks it and hooks it again, so its handlers are not added twice.
        /// </summary>
        public void SetArchiverAgent(IArchiverAgent archiverAgent)
        {
            Logger.TraceDebug("SetArchiverAgent {0}", archiverAgent == null ? "null" : "");

            // Detaching first keeps the earlier agent from raising events through this bridge
            // after the swap.
            ReleaseArchiverAgent();

            if (archiverAgent != null)
            {
                // Stored before any hook, because the hooks below read the agent through
                // InternalArchiverAgent, which throws while the field is null.
                m_archiveragent = archiverAgent;
                archiverAgent.SubscribeServiceLost<IArchiverAgent>(OnServiceLost);
                ((IDatabaseManager)InternalArchiverAgent).AvailableDiskSpace += OnAvailableDiskSpace;
                InternalArchiverAgent.BlockingStateChanged += OnBlockingStateChanged;
                ((IDatabaseManager)InternalArchiverAgent).DatabaseNotificationReceived += OnDatabaseNotificationReceived;
                ((IDatabaseManager)InternalArchiverAgent).DatabaseUsage += OnDatabaseUsage;
                InternalArchiverAgent.HealthMonitoring += OnHealthMonitoring;
                InternalArchiverAgent.MulticastAssigned += OnMulticastAssigned;
                InternalArchiverAgent.TransferStatusHealthEvent += OnTransferStatusHealthEvent;
                InternalArchiverAgent.StreamRequestFailed += OnStreamRequestFailed;
                InternalArchiverAgent.DeadGhostsFound += OnDeadGhostsFound;
            }
        }
    }
}
