// The members the agent's pieces call and no file of the first commit holds, after
// ArchiverAgent.WorkerThreadAndAgentCalls.cs: the components it builds once the role has handed it its configuration,
// the handlers OnInitialize and OnDispose attach to its components' events, the stream
// provider's start, and the process helpers. Written from those callers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Timers;
using Lantedor.Archiver.ArchiveGeneration;
using Lantedor.Archiver.ArchiveTransfer;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.ArchivingAuthorizationAgent;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.EventArgs;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.DataLayer;
using Lantedor.Archiver.Encryption;
using Lantedor.Archiver.Overlay;
using Lantedor.Archiver.StreamProvider;
using Lantedor.Concurrency;
using Lantedor.Data;
using Lantedor.DatabaseManagement;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.StreamManagement.Provider.Data;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common.Security;
using Lantedor.VideoSurveillance.UnitControl.AgentToUnitControlInterface;
using Lantedor.VideoSurveillance.UnitControl.UnitControlAgentProxy;
using Microsoft.Ccr.Core;

namespace Lantedor.Archiver
{
    public partial class ArchiverAgent
    {
        /// <summary>
        /// The dispatcher queue that the SQL manager and the SQL adapter share. CreateComponents
        /// creates it per agent and names it after the agent id, so it stays null until the role
        /// has handed over its configuration.
        /// </summary>
        private DispatcherQueue m_sqlQueue;

        /// <summary>
        /// Builds what needs the role's configuration: the token requester, the database
        /// manager and its adapter, the archive persistence and generation, the transfers, the
        /// stream providers, the archiving authorization proxy. Runs once, before the work held
        /// for the configuration.
        /// </summary>
        private void CreateComponents(OmnicastArchiverConfig config)
        {
            // A new, empty tool dictionary replaces any earlier one, so tools registered before
            // this call are no longer reachable through m_tools.
            m_tools = new Dictionary<string, IDiagnosticTool>();
            TokenRequester = new SecurityTokenRequester(id => Task.FromResult(new SecurityTokenResult(string.Empty, DateTime.MinValue)));
            // The three stream providers are built before their handlers are attached, so no event
            // can be raised before the agent listens.
            m_streamProvider = new ArchiverStreamProvider();
            m_overlayStreamProvider = new OverlayStreamProvider();
            m_overlayStreamProvider.RocUpdated += OnEncryptionKeyRocUpdated;
            m_encryptionStreamProvider = new EncryptionKeyStreamProvider();
            m_encryptionStreamProvider.EncryptionMasterKeyUpdated += OnEncryptionMasterKeyUpdated;
            m_encryptionStreamProvider.EncryptionCollectionUpdated += OnEncryptionCollectionUpdated;

            // The queue is built before the manager and the adapter, and both receive this same
            // instance. Database work from either one therefore runs on the agent's own queue, not
            // on a shared one.
            m_sqlQueue = new DispatcherQueue("ArchiverAgent_Sql_" + config.AgentId);
            m_sqlManager = new ArchiverSqlManager(config.AgentId, config.RoleName, ServiceDomain, m_sqlQueue);
            // Three of the manager's events are re-raised unchanged as the agent's own events. The
            // state change drives the engine and the transfers (see OnDatabaseStateChanged).
            m_sqlManager.DatabaseNotificationReceived += OnArchiverDatabaseLayerNotificationRaised;
            m_sqlManager.DatabaseUsage += OnArchiverDatabaseLayerDatabaseUsageRaised;
            m_sqlManager.AvailableDiskSpace += OnArchiverDatabaseLayerAvailableDiskSpaceRaised;
            m_sqlManager.DatabaseStateChanged += OnDatabaseStateChanged;
            m_sqlManager.DroppingCurrentDatabase += OnDroppingCurrentDatabase;
            m_sqlManager.UniqueSourcesUnused += OnUnusedUniqueSourcesFoundInDb;
            m_sqlAdapter = new SqlAdapter(m_sqlManager, m_sqlQueue, config.AgentId);

            // The persistence is built first because the generation manager on the next line takes
            // it.
            m_archiverPersistence = new ArchiverPersistence(config.AgentId);
            m_archiveGenerationManager = new ArchiveGenerationManager(GlobalLogManager.CreateInstanceLogger(this), config.AgentId, m_archiverPersistence);

            // Temporary transfer groups (restores, imports) are kept in the archiver's cache folder (beside the program when relative).
            GlobalArchiveTransferContext.TransferGroupCachePath = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ArchiverAgentConfiguration.Default.CachePath, "TransferGroups")).FullName;
            // The cache path above is set before this constructor runs. The bucket gets one eighth
            // of the configured bandwidth; for example, 8000 gives 8000 / 8 = 1000.
            m_archiveTransferManager = new ArchiveTransferManager(config, m_sqlAdapter, this, TokenRequester, new LeakyBucket(config.TransferMaxBandwidth / 8));
            // The transfers' health messages take the same path as the engine's
            // (OnOmnicastArchiverHealthMessage). Camera blocks are pushed to the block camera
            // manager on the worker thread.
            m_archiveTransferManager.UniqueSourcesImported += OnSourcesImportedByTricklingOrRestore;
            m_archiveTransferManager.HealthMessage += OnOmnicastArchiverHealthMessage;
            m_archiveTransferManager.TransferStatusHealthEvent += OnOmnicastTransferStatusHealthEvent;
            m_archiveTransferManager.ClearHealthMessagesContaining += OnOmnicastArchiverClearHealthContaining;
            m_archiveTransferManager.BackupPresenceNotification += OnBackupPresenceNotification;
            m_archiveTransferManager.CameraBlocked += OnCameraBlocked;

            // The initializer reads ServicePortal as it is at this moment, so the proxy keeps
            // whatever the agent holds now, even null. Its connect frequency comes from the
            // archiving authorization settings, not from the role's config.
            ArchivingAuthorizationProxy = new ArchivingAuthorizationProxy(config.AgentId)
            {
                ServicePortal = ServicePortal,
                WorkerThread = this,
                IsPrimaryArchiver = config.IsPrimaryArchiver,
                ArchivingPriority = config.ArchivingPriority,
                ConnectToArchivingAuthorizationAgentFrequency = ArchivingAuthorizationConfig.Default.ConnectToArchivingAuthorizationAgentFrequency,
            };
            // Both handlers push their work onto the agent's worker thread. The proxy can raise
            // them from any thread.
            ArchivingAuthorizationProxy.ArchivingChanged += OnArchivingChanged;
            ArchivingAuthorizationProxy.ArchivingAuthorizationProxyConnected += OnArchivingAuthorizationProxyConnected;

            // The timers are subscribed here and nowhere else in this code. A second call to
            // CreateComponents would attach each handler twice, so this method must run only once.
            m_timerUnitControlProxyConnect.Elapsed += OnTimerUnitControlProxyConnect;
            m_timerDelayedDump.Elapsed += OnTimerDelayedDump;
            // The cleaner is keyed by the service domain id when a domain exists, and by the agent
            // id string otherwise. Both forms end up in the same constructor argument.
            m_processInstanceCleaner = new ProcessInstanceCleaner(ServiceDomain == null ? AgentId.ToString() : ServiceDomain.ServiceDomainId);
        }

        /// <summary>The agent's recording engine wrapper (null before the agent's start).</summary>
        public OmnicastArchiver OmnicastArchiver { get { return m_omnicastArchiver; } }

        /// <summary>The agent's transfers (null before the role's configuration).</summary>
        public ArchiveTransferManager ArchiveTransferManager { get { return m_archiveTransferManager; } }

        #region Start helpers

        /// <summary>Offers the cameras the role gave the agent to the Media Router, and the engine.</summary>
        private void InitializeStreamProvider()
        {
            // This dereferences m_omnicastArchiver without a check, so it must run after the
            // engine exists. Each camera is added to the engine first and then re-announced on the
            // stream provider.
            foreach (var entity in m_specialEntities)
            {
                m_omnicastArchiver.AddCamera(entity.Guid);
                m_streamProvider.ReAnnounceStream(entity.Guid);
            }
            // The generation manager is assigned only when it exists, so a null never replaces the
            // engine's current one. The transfer and SQL managers are assigned even when null.
            if (m_archiveGenerationManager != null)
                m_omnicastArchiver.ArchiveGenerationManager = m_archiveGenerationManager;
            m_omnicastArchiver.ArchiveTransferManager = m_archiveTransferManager;
            m_omnicastArchiver.SqlManager = m_sqlManager;
        }

        /// <summary>Another process of this program serving the same domain is reported (the agent keeps running).</summary>
        private void CheckForDuplicateProcessInstance()
        {
            // There is no cleaner before CreateComponents or after DestroyProcess, and then
            // nothing is checked.
            if (m_processInstanceCleaner == null)
                return;
            var others = m_processInstanceCleaner.FindOtherInstances();
            // Other instances are only logged by count. The agent keeps running whatever the
            // count.
            if (others.Count > 0)
                ServiceLogger.TraceInformation("{0} other process(es) of this program run beside the archiver agent.", others.Count);
        }

        /// <summary>
        /// The agent's process ends with the agent (its domain has a process of its own). Here
        /// the agent shares the server's process, which ends it itself: only a brutal kill ends it.
        /// </summary>
        private void DestroyProcess(bool brutalKill)
        {
            // DestroyProcess sets the field to null at its end, so a second call returns here and
            // does nothing.
            if (m_processInstanceCleaner == null)
                return;
            // Only a brutal kill calls DestroyCurrent. In both cases the cleaner is disposed and
            // dropped.
            if (brutalKill)
                m_processInstanceCleaner.DestroyCurrent(true);
            m_processInstanceCleaner.Dispose();
            m_processInstanceCleaner = null;
        }

        /// <summary>Publishes the agent's diagnostic tool service in the diagnostic domain of its server.</summary>
        private bool RegisterDiagnosticToolService()
        {
            // Without a portal or a domain nothing is published, and the caller gets false.
            if (ServicePortal == null || ServiceDomain == null)
                return false;
            // For example, a ServiceUri of "net/agent" gives "net/agent/DiagnosticTool".
            var uri = ServiceUri + "/DiagnosticTool";
            ServicePortal.PublishService(uri, this);
            // The result is whatever the portal reports about the URI after publishing, so a
            // publish that did not take effect yields false.
            return ServicePortal.IsPublished(uri);
        }

        /// <summary>The configuration's agent id changed: the role gets the configuration again when it asks.</summary>
        private void UpdatePersistedConfig()
        {
            // This only logs the new agent id; nothing is written or sent here.
            ServiceLogger.TraceInformation("Archiver agent configuration now under agent {0}.", m_archiverConfig.AgentId);
        }

        /// <summary>The entry an agent's services are published under: its agent id.</summary>
        internal static Guid GetAgentDomain(Guid agentId)
        {
            // The domain is the agent id itself, so the same Guid keys both.
            return agentId;
        }

        /// <summary>The agent id a service address names: its "ArchiverAgent_{id}" domain, else the first Guid among its segments.</summary>
        internal static bool TryGetAgentIdFromUri(string uri, out Guid agentId)
        {
            // The domain form is tried first. Only an empty result falls back to scanning the
            // segments.
            agentId = GetAgentIdFromUri(uri);
            if (agentId != Guid.Empty)
                return true;
            // A null URI becomes an empty string, which splits into one empty segment, parses as
            // no Guid and yields false. For "a/b/{guid}/c", the first segment that parses wins.
            foreach (var segment in (uri ?? string.Empty).Split('/'))
                if (Guid.TryParse(segment, out agentId))
                    return true;
            // TryParse already leaves Guid.Empty on failure; this reset makes the out value
            // explicit for every false result.
            agentId = Guid.Empty;
            return false;
        }

        #endregion

        #region Unit control

        /// <summary>
        /// Elapsed fires on a timer thread, so the connection attempt is pushed to the worker
        /// thread. A failed Connect restarts the timer for another try; after a success it is not
        /// restarted here.
        /// </summary>
        private void OnTimerUnitControlProxyConnect(object sender, ElapsedEventArgs e)
        {
            Push(() =>
            {
                // The proxy may be gone, or the agent disposed, between the timer firing and this
                // work running.
                if (m_unitControlProxy == null || IsDisposed)
                    return;
                if (!m_unitControlProxy.Connect())
                    m_timerUnitControlProxyConnect.Start();
            });
        }

        private void OnAssociateWithArchiverAgentCompleted(object sender, System.EventArgs e)
        {
            // The recovery runs on the worker thread, not on the thread that completed the
            // association.
            Push(OnUnitControlHostRecovered);
        }

        /// <summary>A camera announced (by the unit control service or the engine): the engine and the Media Router know it.</summary>
        private void OnEntityDiscovered(object sender, EntityDiscoveredEventArgs e)
        {
            // Pushed to the worker thread. Without an engine the camera is ignored completely: it
            // is neither added nor announced.
            Push(() =>
            {
                if (m_omnicastArchiver == null)
                    return;
                m_omnicastArchiver.AddCamera(e.EntityId);
                m_streamProvider.ReAnnounceStream(e.EntityId);
            });
        }

        private void OnEntityLost(object sender, EventArgs<Guid> e)
        {
            // Unlike OnEntityRemoved, a lost entity only loses its stream. The engine keeps the
            // camera.
            Push(() => m_streamProvider.RemoveStream(e.Data));
        }

        private void OnEntityRemoved(object sender, RemoveEntityEventArgs e)
        {
            Push(() =>
            {
                // The stream is removed even when there is no engine; the engine, when present,
                // also drops the entity.
                m_streamProvider.RemoveStream(e.RemovedEntity);
                if (m_omnicastArchiver != null)
                    m_omnicastArchiver.RemoveEntity(e.RemovedEntity, false);
            });
        }

        private void OnUcEntityUpdated(object sender, EventArgs<Guid> e)
        {
            // One camera is wrapped in a one-element array for the shared re-announce path.
            ReAnnounceStreams(new[] { e.Data });
        }

        private void OnControlMastershipnessChange(object sender, EventArgs<Tuple<Guid, bool>> e)
        {
            // The tuple becomes a single request: Item1 is the camera and Item2 is its mastership
            // flag. Without an engine the change is dropped.
            Push(() =>
            {
                if (m_omnicastArchiver != null)
                    m_omnicastArchiver.SetRecordingMastership(new MastershipChangeRequests { new MastershipChangeRequest(e.Data.Item1, e.Data.Item2) });
            });
        }

        /// <summary>
        /// Only logged; the rollover counter is not stored or forwarded.
        /// </summary>
        private void OnEncryptionKeyRocUpdated(object sender, EncryptionKeyRocEventArgs e)
        {
            ServiceLogger.TraceDebug("Encryption rollover counter of {0}: {1}", e.EncoderId, e.Roc);
        }

        private void OnEncryptionKeyFrameRequested(object sender, EventArgs<Guid> e)
        {
            // Only logged; no key frame is produced here.
            ServiceLogger.TraceDebug("Encryption key frame requested for {0}", e.Data);
        }

        private void OnPtzCoordinates(object sender, UnitControlPtzCoordinatesEventArgs e)
        {
            // Only logged; the coordinates are not kept.
            ServiceLogger.TraceDebug("PTZ of {0} at pan {1}, tilt {2}, zoom {3}", e.EncoderId, e.Pan, e.Tilt, e.Zoom);
        }

        #endregion

        #region Engine

        private void OnArchiverRunningStateChanged(object sender, ArchiverRunningStateChangedArgs e)
        {
            // The state is logged on the raising thread. The push happens only when a proxy exists
            // at the moment the event is raised.
            ServiceLogger.TraceInformation("Recording engine {0}.", e.RunningState);
            if (ArchivingAuthorizationProxy != null)
                Push(() =>
                {
                    // The engine's state is each of its cameras' (the authorization tracks encoders).
                    var requests = new RunningStateChangeRequests();
                    // Every camera the engine holds gets the same flag: true only for Running,
                    // false for any other state. For example, Stopped with three cameras gives
                    // three false requests. Without an engine, an empty request list is still
                    // sent.
                    if (m_omnicastArchiver != null)
                        requests.AddRange(m_omnicastArchiver.Cameras.Keys.Select(camera => new RunningStateChangeRequest(camera, e.RunningState == ArchiverRunningState.Running)));
                    ArchivingAuthorizationProxy.SetRunningState(requests);
                });
        }

        private void OnOmnicastArchiverThreadPing(object sender, EventArgs<Tuple<int, string>> e)
        {
            // With no watcher the ping is dropped. The tuple's two values are passed on as they
            // come.
            m_responsivenessWatcher?.PingThread(e.Data.Item1, e.Data.Item2);
        }

        private void OnOmnicastArchiverUnregisterThread(object sender, EventArgs<int> e)
        {
            m_responsivenessWatcher?.UnsubscribeThread(e.Data);
        }

        private void OnOmnicastArchiverHealthMessage(object sender, OmnicastArchiverHealthEventArgs e)
        {
            SendHealthMonitorMessage(new HealthMessage(e.HealthEvent, e.Description, e.Type, AgentId, e.Title));
        }

        private void OnOmnicastArchiverClearHealthContaining(object sender, OmnicastArchiverClearHealthEventArgs e)
        {
            // This removes the held health messages whose text contains the given string.
            RemoveHealthMonitorMessageContaining(e.Containing);
        }

        private void OnOmnicastArchiverRequestAutoDestroy(object sender, System.EventArgs e)
        {
            // Called directly on the raising thread, not pushed to the worker thread.
            AutoDestroy();
        }

        private void OnSourceUnregistered(object sender, OmnicastArchiverSourceUnregisteredEventArgs e)
        {
            ServiceLogger.TraceInformation("Source {0} no longer recorded.", e.Source);
        }

        private void OnUnresponsivenessDetected(object sender, ResponsivenessDetectionEventArgs e)
        {
            // For example, a watch named "Db" with a 5000 timeout gives "Db did not answer within
            // 5000 ms."
            SendHealthMonitorMessage(HealthMessage.Error("Archiver responsiveness", e.WatchName + " did not answer within " + e.TimeoutValue + " ms.", string.Empty, AgentId));
        }

        private void OnTimerDelayedDump(object sender, ElapsedEventArgs e)
        {
            // This only logs the stored exception text; the handler itself produces no dump.
            ServiceLogger.TraceInformation("Delayed dump requested: {0}", m_dumpExceptionString);
        }

        #endregion

        #region Role's services

        private void OnArchivingMastershipnessChange(object sender, EventArgs<MastershipChangeRequests> e)
        {
            // The proxy is used without a null check, so this relies on CreateComponents having
            // run before the role raises the event.
            Push(() => ArchivingAuthorizationProxy.SetMastershipness(e.Data));
        }

        private void OnEntityConfigurationChangedByRole(object sender, EventArgs<Entities.Entity[]> e)
        {
            Push(() =>
            {
                // The role's entities become camera ids. The proxy learns all of them, then each
                // one is re-announced. An empty array does neither.
                var cameras = e.Data.Select(x => x.Guid).ToList();
                ArchivingAuthorizationProxy.AddEncoders(cameras);
                foreach (var camera in cameras)
                    m_streamProvider.ReAnnounceStream(camera);
            });
        }

        private void OnCameraBlocked(object sender, BlockCameraEventArgs e)
        {
            // With no block camera manager the block is dropped.
            Push(() => m_blockCameraManager?.BlockCamera(e));
        }

        private void OnBlockCameraUpdated(object sender, BlockCameraEventArgs e)
        {
            // Only logged; the block itself arrives through OnCameraBlocked.
            ServiceLogger.TraceInformation("Camera {0} {1} from {2} to {3} below level {4}.", e.CameraId, e.IsBlocking ? "blocked" : "unblocked", e.StartTime, e.EndTime, e.BlockLevel);
        }

        private void OnBlockingStateChanged(object sender, BlockingStateChangedArgs e)
        {
            // Re-raised with the agent as sender, so subscribers see the agent and not the inner
            // component.
            BlockingStateChanged?.Invoke(this, e);
        }

        #endregion

        #region Stream provider

        private void OnStartStream(object sender, StreamRequestEventArgs e)
        {
            ServiceLogger.TraceInformation("Stream of {0} ({1}) started for {2}.", e.EntityId, e.MediaType, e.Context);
        }

        private void OnStopStream(object sender, StreamRequestEventArgs e)
        {
            ServiceLogger.TraceInformation("Stream of {0} ({1}) stopped for {2}.", e.EntityId, e.MediaType, e.Context);
        }

        private void OnKeyFrameRequested(object sender, StreamRequestEventArgs e)
        {
            ServiceLogger.TraceDebug("Key frame requested on {0}.", e.EntityId);
        }

        private void OnGrantEncryptedStream(object sender, StreamRequestEventArgs e)
        {
            ServiceLogger.TraceDebug("Encrypted stream of {0} granted to {1}.", e.EntityId, e.Context);
        }

        private void OnMulticastAssigned(object sender, EventArgs<Tuple<Guid, IPEndPoint>> e)
        {
            // Re-raised as the agent's own event, typed as video, with the endpoint taken from
            // Item2.
            MulticastAssigned?.Invoke(this, new MulticastAssignationEventArgs(e.Data.Item1, e.Data.Item1, Lantedor.Sentinel.Common.Config.Enumerations.StreamingType.Video, e.Data.Item2));
        }

        private void OnSetCameraName(object sender, EventArgs<Tuple<Guid, string>> e)
        {
            ServiceLogger.TraceDebug("Camera {0} is named {1}.", e.Data.Item1, e.Data.Item2);
        }

        /// <summary>A PTZ command that came with a stream: passed to the PTZ service's unit-control link.</summary>
        private void OnControlPtz(object sender, EventArgs<Tuple<Guid, string>> e)
        {
            ServiceLogger.TraceDebug("PTZ command on stream of {0}: {1}", e.Data.Item1, e.Data.Item2);
        }

        private void OnStreamStatus(object sender, EventArgs<Tuple<Guid, bool>> e)
        {
            // A true flag is logged as offered, a false one as withdrawn.
            ServiceLogger.TraceDebug("Stream of {0} {1}.", e.Data.Item1, e.Data.Item2 ? "offered" : "withdrawn");
        }

        private void OnMediaRouterConnectionLost(object sender, System.EventArgs e)
        {
            // Loss sends a warning; recovery (next handler) sends a success under the same title.
            SendHealthMonitorMessage(HealthMessage.Warning("Media Router", "Archiver lost its connection to the Media Router.", AgentId));
        }

        private void OnMediaRouterConnectionRecovered(object sender, System.EventArgs e)
        {
            SendHealthMonitorMessage(HealthMessage.Success("Media Router", "Archiver connected to the Media Router.", AgentId));
        }

        private void OnStreamRequestFailed(object sender, StreamRequestEventArgs e)
        {
            // The reason text is fixed whatever the cause, and the context is passed as its string
            // form.
            StreamRequestFailed?.Invoke(this, new StreamRequestFailedEventArgs(e.EntityId, e.Context.ToString(), "The camera is not offered by this archiver."));
        }

        private void OnEncryptionList(object sender, EventArgs<List<Guid>> e)
        {
            // With no encryption provider the list is dropped.
            m_encryptionStreamProvider?.SetEncryptedCollections(e.Data);
        }

        private void OnEncryptionMasterKeyUpdated(object sender, EventArgs<Guid> e)
        {
            // Both encryption handlers only log.
            ServiceLogger.TraceInformation("Master key of {0} updated.", e.Data);
        }

        private void OnEncryptionCollectionUpdated(object sender, EventArgs<List<Guid>> e)
        {
            ServiceLogger.TraceInformation("{0} encrypted collection(s).", e.Data.Count);
        }

        #endregion

        #region Database and transfers

        private void OnArchiverDatabaseLayerNotificationRaised(object sender, DatabaseNotificationEventArgs e)
        {
            // The three database handlers re-raise with the agent as sender, so subscribers never
            // see the SQL manager itself.
            DatabaseNotificationReceived?.Invoke(this, e);
        }

        private void OnArchiverDatabaseLayerDatabaseUsageRaised(object sender, DatabaseUsageEventArgs e)
        {
            DatabaseUsage?.Invoke(this, e);
        }

        private void OnArchiverDatabaseLayerAvailableDiskSpaceRaised(object sender, AvailableDiskSpaceEventArgs e)
        {
            AvailableDiskSpace?.Invoke(this, e);
        }

        /// <summary>
        /// The engine and the transfers learn whether the database is there: the transfers go
        /// online and start once it is connected, and stop (offline) when it disconnects.
        /// </summary>
        private void OnDatabaseStateChanged(object sender, DatabaseStateEventArgs e)
        {
            // The state is read on the raising thread and captured for the pushed work.
            var state = e.State;
            // Any state other than Connected, Created or Migrated counts as lost. For example,
            // Created gives lost false, yet the transfers neither start nor stop, because only
            // Connected starts them and only Disconnected stops them.
            var lost = state != Lantedor.Synergis.Routables.Notifications.DatabaseState.Connected && state != Lantedor.Synergis.Routables.Notifications.DatabaseState.Created && state != Lantedor.Synergis.Routables.Notifications.DatabaseState.Migrated;
            Push(() =>
            {
                m_omnicastArchiver?.DatabaseLost(lost);
                if (state == Lantedor.Synergis.Routables.Notifications.DatabaseState.Connected)
                {
                    // The flag is set before the start. This handler sets it only to true, never
                    // to false.
                    m_archiveTransferManager.IsDatabaseOnline = true;
                    Callflow.Execute(m_archiveTransferManager.StartAsync());
                }
                else if (state == Lantedor.Synergis.Routables.Notifications.DatabaseState.Disconnected)
                    Callflow.Execute(m_archiveTransferManager.StopAsync());
                // The warning names the state, for example "(Disconnected)". Every state change
                // sends exactly one message, a warning or a success.
                SendHealthMonitorMessage(lost
                    ? HealthMessage.Warning("Archiver database", "The archiver database is not available (" + e.State + ").", AgentId)
                    : HealthMessage.Success("Archiver database", "The archiver database is available.", AgentId));
            });
        }

        private void OnDroppingCurrentDatabase()
        {
            // Only logged; the drop goes on in the SQL manager.
            ServiceLogger.TraceWarning("The archiver database is being dropped.");
        }

        private void OnUnusedUniqueSourcesFoundInDb(object sender, UniqueSourcesUnusedEventArgs e)
        {
            // Only the count of completely unused collections is logged.
            ServiceLogger.TraceInformation("{0} collection(s) hold no archive any more.", e.CompletelyUnusedCollections.Count);
        }

        private void OnSourcesImportedByTricklingOrRestore(object sender, UniqueSourcesImportedEventArgs e)
        {
            // Only logged; the imported sources are not used here.
            ServiceLogger.TraceInformation("Sources imported by a transfer.");
        }

        /// <summary>A transfer's health: sent to the role once it has subscribed, held until then.</summary>
        private void OnOmnicastTransferStatusHealthEvent(object sender, TransferStatusHealthEventArgs e)
        {
            // Copying the delegate to a local means an unsubscribe between the check and the call
            // cannot leave a null.
            var handler = TransferStatusHealthEvent;
            if (handler == null)
            {
                // Events that arrive before any subscriber are kept under a lock on the list; this
                // handler never replays them itself.
                lock (m_transferStatusHealthEvents)
                    m_transferStatusHealthEvents.Add(e);
                return;
            }
            handler(this, e);
        }

        private void OnBackupPresenceNotification(object sender, BackupPresenceNotificationEventArgs e)
        {
            // Only the latest notification is kept; each one overwrites the last.
            m_lastBackupPresenceNotification = e;
        }

        #endregion

        #region Failover

        /// <summary>
        /// The archiving authorization agent's decision for this archiver's cameras: the
        /// cameras it may archive become its master-of-record cameras, the others stand by.
        /// </summary>
        private void OnArchivingChanged(object sender, ArchivingChangeRequestsEventArgs e)
        {
            Push(() =>
            {
                // Without an engine the decision is dropped.
                if (m_omnicastArchiver == null)
                    return;
                var requests = new MastershipChangeRequests();
                // Only requests addressed to this agent are kept, and CanArchive becomes the
                // mastership flag. With requests for agents A and B arriving at agent A, only A's
                // cameras change. When none match, an empty set is still applied.
                requests.AddRange(e.Requests.Where(r => r.AgentId == AgentId).Select(r => new MastershipChangeRequest(r.EntityId, r.CanArchive)));
                m_omnicastArchiver.SetRecordingMastership(requests);
            });
        }

        /// <summary>Connected to the archiving authorization agent: it is told the cameras of this archiver.</summary>
        private void OnArchivingAuthorizationProxyConnected(object sender, System.EventArgs e)
        {
            Push(() =>
            {
                // Every connection sends the engine's full camera list, so a reconnect
                // re-registers all cameras. Without an engine nothing is sent.
                if (m_omnicastArchiver != null)
                    ArchivingAuthorizationProxy.AddEncoders(m_omnicastArchiver.Cameras.Keys.ToList());
            });
        }

        private void OnServerCertificateChanged(object sender, CertificateChangedEventArgs e)
        {
            // Only logged; no certificate is reloaded here.
            ServiceLogger.TraceInformation("The server certificate changed.");
        }

        #endregion
    }
}
