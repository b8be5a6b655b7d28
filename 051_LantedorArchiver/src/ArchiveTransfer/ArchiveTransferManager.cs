/*
 * Keeps one transfer-group controller per group id, creates them from the config manager's add and
 * remove events and from import or restore commands, subscribes to their events, and starts or
 * stops them with a shared DiskManager. Most work is pushed onto m_workerthread as closures, while
 * a lock on m_controllers guards reads from other threads. Status queries are held in
 * m_listCurrentQueries and answered by a one-shot timer that re-arms itself; the answers merge
 * controller states with edge-transfer rows read from the archiver database. Controller results
 * become localized health messages and events. StartAsync must run before any group transfers, and
 * StopAsync runs again on dispose.
 */
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.ArchiveTransfer.Persistence;
using Lantedor.Archiver.ArchiveTransfer.TransferController;
using Lantedor.Archiver.Common;
using Lantedor.Archiver.Common.HeathMonitoring;
using Lantedor.Archiver.Common.Interfaces;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.Archiver.Entities;
using Lantedor.Archiver.Entities.Entities.Application.VideoImportAction;
using Lantedor.Archiver.Entities.Entities.Application.VideoRestoreAction;
using Lantedor.Archiver.Entities.Interfaces;
using Lantedor.Archiver.Entities.Query;
using static Lantedor.Archiver.Entities.TransferGroup;
using Lantedor.Concurrency;
using Lantedor.Concurrency.Messages;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.IO;
using Lantedor.Network;
using Lantedor.Platform.Resources.Provider;
using Lantedor.Sentinel.Resources;
using Lantedor.StreamManagement;
using Lantedor.StreamManagement.Provider.BlockCamera;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Archiving.DiskManagement;
using Lantedor.VideoSurveillance.Archiving.DiskManagement.Messages;
using Lantedor.VideoSurveillance.BusinessObjects;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Security;
using Lantedor.VideoSurveillance.DataModel.DataSet;
using Microsoft.Ccr.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Timers;
using System.Xml.Serialization;
using Timer = System.Timers.Timer;
using EdgeTransferStatus = Lantedor.Archiver.Database.Data.EdgeTransferStatus;

namespace Lantedor.Archiver.ArchiveTransfer
{
    /// <summary>
    /// class to manage every ArchiveTransfer and make them evolved
    /// </summary>
    [SuppressMessage("ReSharper", "RedundantUsingDirective")]
    public class ArchiveTransferManager : Loggable, IVideoFileImporter
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="initialArchiverConfig">Initial Archive configuration to initialize the context</param>
        /// <param name="databaseAccess">Database access layer.</param>
        /// <param name="workerThread">The worker thread.</param>
        /// <param name="requester">The requester</param>
        /// <param name="bucket">Bucket used to limit the quantity of copy the agent does by second, for bitrate limitation</param>
        public ArchiveTransferManager(OmnicastArchiverConfig initialArchiverConfig, ISqlAccess databaseAccess, IArchiverAgentWorkerThread workerThread, SecurityTokenRequester requester, LeakyBucket bucket)
        {
            // The order of the steps matters. The controller map exists before the config manager
            // is created and subscribed, so handlers that read m_controllers can find it. Health
            // providers are registered under the configured agent id. The static
            // GlobalArchiveTransferContext is filled last from the same configuration.
            m_workerthread = workerThread;
            m_bucket = bucket;

            // The disk manager gets its own CCR dispatcher queue. Its initial configuration comes
            // from BuildDiskManagerConfig, which maps every configured disk group and adds a
            // backup group only when the backup folder path passes its checks.
            var diskManagerQueue = new DispatcherQueue("ArchiverTransferManager_DiskManager");
            m_diskManager = new DiskManager(BuildDiskManagerConfig(initialArchiverConfig), databaseAccess, diskManagerQueue);

            // Keyed by transfer group id. The dictionary object is also the lock taken by
            // GetAllControllersSafe, GetControllersSafe, GetAllControllersByTypeSafe,
            // IsBackupPresent and every insert or removal.
            m_controllers = new Dictionary<Guid, ArchiveTransferGroupController>(FairGuidComparer.Default);
            m_transferGroupConfigManager = new TransferGroupConfigManager(requester);

            // Add and remove events create or tear down controllers on the worker thread. The
            // changed event is only traced.
            m_transferGroupConfigManager.TransferGroupAdded += OnTransferGroupAdded;
            m_transferGroupConfigManager.TransferGroupRemoved += OnTransferGroupRemoved;
            m_transferGroupConfigManager.TransferGroupChanged += OnTransferGroupChanged;

            // With AutoReset off, each Start gives exactly one Elapsed. OnQueryTimer calls Start
            // again only while queries remain, so polling ends by itself after the last query
            // expires or is cancelled. The first interval is the 3000 ms active value.
            m_timerQuery.Elapsed += OnQueryTimer;
            m_timerQuery.AutoReset = false;
            m_timerQuery.Interval = ActiveStateUpdateInterval;

            // Trickling and edge groups use the same TricklingStatusProvider type, built with
            // false and true respectively. Edge groups report through
            // m_edgeTransferGroupStatusProvider from LogEdgeTransferGroupHealthEvent. The other
            // three providers are fed from OnTransferGroupHealthEvent.
            m_tricklingTransferGroupStatusProvider = new Lantedor.HealthMonitoring.Providers.TricklingStatusProvider(false);
            m_consolidationTransferGroupStatusProvider = new Lantedor.HealthMonitoring.Providers.ArchiveConsolidationStatusProvider();
            m_edgeTransferGroupStatusProvider = new Lantedor.HealthMonitoring.Providers.TricklingStatusProvider(true);
            m_backupTransferGroupStatusProvider = new Lantedor.HealthMonitoring.Providers.ArchiveBackupStatusProvider();


            // Providers are bound to the session for this agent id. ProcessArchiverConfigChange
            // moves them to a new session when the id changes. OnDispose unregisters them using
            // whatever id GlobalArchiveTransferContext holds at that time.
            var healthMonitoringSession = Lantedor.HealthMonitoring.HealthMonitoringSession.Open(initialArchiverConfig.AgentId);
            healthMonitoringSession.Register(m_tricklingTransferGroupStatusProvider);
            healthMonitoringSession.Register(m_consolidationTransferGroupStatusProvider);
            healthMonitoringSession.Register(m_edgeTransferGroupStatusProvider);
            healthMonitoringSession.Register(m_backupTransferGroupStatusProvider);

            // GlobalArchiveTransferContext is static state shared with the controllers. It is
            // written here and again in ProcessArchiverConfigChange, both times from the same
            // OmnicastArchiverConfig fields.
            GlobalArchiveTransferContext.TransferStatusPersistence = new TransferStatusPersistence(initialArchiverConfig);
            GlobalArchiveTransferContext.IsPrimaryArchiver = initialArchiverConfig.IsPrimaryArchiver;
            GlobalArchiveTransferContext.AgentId = initialArchiverConfig.AgentId;
            GlobalArchiveTransferContext.AgentRtspPort = initialArchiverConfig.RtspPort;
            GlobalArchiveTransferContext.RoleId = initialArchiverConfig.RoleId;
            // Only the CloseWithReadOnly entry is read from the advanced-settings XML. The boolean
            // returned by TryGetValue is ignored, and the out value is stored directly.
            XmlAdvancedSettings.Deserialize(initialArchiverConfig.AdvancedSettings).TryGetValue("CloseWithReadOnly", out bool closeWithReadOnly);
            GlobalArchiveTransferContext.CloseWithReadOnly = closeWithReadOnly;

            // The encoder-to-camera map must match m_lastEdgeTransferConfig.
            // GetEdgeEncoderTransferSourceState drops any configured encoder missing from the map,
            // so both are set from the same EdgeTransfer section.
            UpdateEncoderToCameraMapping(initialArchiverConfig.EdgeTransfer);
            m_lastEdgeTransferConfig = initialArchiverConfig.EdgeTransfer;
            m_archiverConfig = initialArchiverConfig;
            // The database object is created here but not connected. ReconnectArchiverDb connects
            // it the first time an edge query or a database-online transition needs it.
            m_archiverDatabase = new ArchiverDatabase(m_archiverConfig.AgentId);
        }

        #region Overrides of Disposable

        /// <summary>
        /// Releases the managed resources defined in a derived type.
        /// </summary>
        protected override void OnDispose()
        {
            // Teardown order: shared context, timer, config-manager subscriptions, then a
            // synchronous StopAsync that cancels transfers, and only then detaching controller
            // handlers. The timer is disposed under m_lockTimer, the same lock OnQueryTimer holds
            // when it restarts it.
            GlobalArchiveTransferContext.Dispose();

            // Dispose current timer
            lock (m_lockTimer)
            {
                m_timerQuery.Dispose();
            }

            m_transferGroupConfigManager.TransferGroupAdded -= OnTransferGroupAdded;
            m_transferGroupConfigManager.TransferGroupRemoved -= OnTransferGroupRemoved;

            m_transferGroupConfigManager.Dispose();

            // Callflow.Execute drives the StopAsync iterator here. If the manager was never
            // started, StopAsync exits at once. Otherwise it takes the database offline, stops the
            // disk manager and cancels every controller with ForceStopArchiveTransferManager.
            Callflow.Execute(StopAsync());

            // Each controller's six handlers are detached before the map is cleared, so later
            // controller events no longer reach this manager. This loop does not call Stop or
            // Dispose on the controllers; only StopAndDisposeControllerAsync does that.
            lock (m_controllers)
            {
                foreach (var controller in m_controllers.Values)
                {
                    controller.TransferGroupDone -= OnTransferGroupDone;
                    controller.TransferGroupStatusChanged -= OnTransferGroupStatusChanged;
                    controller.TransferGroupHealthEvent -= OnTransferGroupHealthEvent;
                    controller.TransferControllerHealthEvent -= OnTransferControllerHealthEvent;
                    controller.UniqueSourcesImported -= OnUniqueSourcesImported;
                    controller.CameraBlocked -= OnCameraBlocked;
                }

                m_controllers.Clear();
            }

            // Each provider is unregistered from the session, disposed and set to null. The null
            // checks make any later pass skip providers already released.
            var hsession = Lantedor.HealthMonitoring.HealthMonitoringSession.Open(GlobalArchiveTransferContext.AgentId);
            if (m_tricklingTransferGroupStatusProvider != null)
            {
                hsession.Unregister(m_tricklingTransferGroupStatusProvider);
                m_tricklingTransferGroupStatusProvider.Dispose();
                m_tricklingTransferGroupStatusProvider = null;
            }

            if (m_consolidationTransferGroupStatusProvider != null)
            {
                hsession.Unregister(m_consolidationTransferGroupStatusProvider);
                m_consolidationTransferGroupStatusProvider.Dispose();
                m_consolidationTransferGroupStatusProvider = null;
            }

            if (m_edgeTransferGroupStatusProvider != null)
            {
                hsession.Unregister(m_edgeTransferGroupStatusProvider);
                m_edgeTransferGroupStatusProvider.Dispose();
                m_edgeTransferGroupStatusProvider = null;
            }

            if (m_backupTransferGroupStatusProvider != null)
            {
                hsession.Unregister(m_backupTransferGroupStatusProvider);
                m_backupTransferGroupStatusProvider.Dispose();
                m_backupTransferGroupStatusProvider = null;
            }

            base.OnDispose();
        }

        void OnCameraBlocked(object sender, BlockCameraEventArgs e)
        {
            // The controller's CameraBlocked event is forwarded with the controller as sender.
            // OnUniqueSourcesImported, by contrast, re-raises with this manager as sender.
            CameraBlocked.Raise(sender, e);
        }
        #endregion

        #region Event handling

        void OnTransferGroupAdded(object sender, TransferGroupAddedEventArgs e)
        {
            m_workerthread.Push(() =>
            {
                // Computed before the new controller enters the map. It is true only when no
                // backup group with streams existed and the new group is a backup group with
                // streams, that is, when backup presence switches from absent to present.
                bool hasBackupGroupActivePreviously = !IsBackupPresent && e.TransferGroupConfig.ArchiveTransferType == TransferGroup.Type.BackupTransfer && e.TransferGroupConfig.Streams.Any();
                var controller = CreateTransferGroupController(e.TransferGroupConfig);
                Logger.Debug?.Trace("Transfer group was added: " + controller.TransferGroupId + " (" + controller.TransferGroupName + ")");

                // When not Running, the controller just waits in m_controllers. StartAsync later
                // calls Start on every registered controller. The backup notification and health
                // check are skipped in that case.
                if (Running)
                {
                    controller.Start();

                    if (hasBackupGroupActivePreviously)
                    {
                        InvokeBackupPresenceNotification();
                    }

                    if (e.TransferGroupConfig.ArchiveTransferType == TransferGroup.Type.BackupTransfer)
                    {
                        // Adding a backup group re-evaluates only the backup NotEnoughSpace and
                        // NoPathAvailable health messages.
                        CheckHealthMessagesStatus(TransferGroup.Type.BackupTransfer);
                    }
                }
            });
        }

        void OnTransferGroupChanged(object sender, TransferGroupConfigUpdatedEventArgs transferGroupConfigUpdatedEventArgs)
        {
            Logger.Debug?.Trace("Transfer group was changed: " + transferGroupConfigUpdatedEventArgs.Id);
        }

        void OnTransferGroupRemoved(object sender, TransferGroupRemovedEventArgs e)
        {
            m_workerthread.Push(() =>
            {
                Logger.Debug?.Trace("Transfer group was removed: " + e.TransferGroupId);
                bool hasBackupGroupActivePreviously = false;

                lock (m_controllers)
                {
                    if (m_controllers.TryGetValue(e.TransferGroupId, out ArchiveTransferGroupController controllerToRemove))
                    {
                        // The count includes the group being removed. A value of exactly 1 means
                        // it is the last backup group with streams, so presence goes from present
                        // to absent. For example, with two such groups the count is 2 and no
                        // notification is sent.
                        hasBackupGroupActivePreviously = controllerToRemove.TransferGroupConfig.ArchiveTransferType == TransferGroup.Type.BackupTransfer && controllerToRemove.TransferGroupConfig.Streams.Any() && (m_controllers.Count(c => c.Value.TransferGroupConfig.ArchiveTransferType == TransferGroup.Type.BackupTransfer && c.Value.TransferGroupConfig.Streams.Any()) == 1);

                        // Teardown runs while m_controllers is locked. It deletes persisted
                        // transfer data for non-consolidation groups, detaches handlers, then
                        // calls Stop and Dispose.
                        StopAndDisposeControllerAsync(controllerToRemove);
                    }

                    // Remove runs even when the lookup failed. Dictionary.Remove on a missing key
                    // returns false without throwing, so repeated removals of one id are harmless
                    // here.
                    m_controllers.Remove(e.TransferGroupId);
                }

                // All three group types are re-checked, so NotEnoughSpace or NoPathAvailable
                // messages caused only by the removed group get cleared.
                CheckHealthMessagesStatus();

                if (hasBackupGroupActivePreviously)
                {
                    InvokeBackupPresenceNotification();
                }
            });
        }

        private void OnUniqueSourcesImported(object sender, UniqueSourcesImportedEventArgs e)
        {
            if (Logger.IsPerformanceEnabled)
            {
                // The performance trace lists each imported source on its own line prefixed by " -
                // ". The string is built only when performance tracing is on.
                var trace = new TraceEntry("{0} unique sources were imported", e.UniqueSources.Count);
                trace.DetailedMessage = " - " + string.Join("\n - ", e.UniqueSources);
                Logger.TracePerformance(trace);
            }

            UniqueSourcesImported.Raise(this, e);
        }

        void OnTransferGroupDone(object sender, TransferGroupDoneEventArgs e)
        {
            m_workerthread.Push(() =>
            {
                // Acts only on import groups that have returned to Idle. Other types finish
                // through OnTransferGroupStatusChanged instead.
                var controller = GetControllersSafe(e.Id);
                if (controller != null &&
                    controller.ArchiveTransferType == TransferGroup.Type.ImportTransfer &&
                    controller.Status == TransferStateStatus.Idle &&
                    controller is ImportArchiveTransferGroupController)
                {
                    var importController = controller as ImportArchiveTransferGroupController;
                    // After a NotEnoughSpace result, no new transfers are created for the
                    // remaining files. StartTransfer below then runs only on whatever controllers
                    // already exist.
                    if (importController.LastTransferResult != TransferStateStatus.NotEnoughSpace)
                    {
                        importController.CreateRemainingTransfers();
                    }

                    // When nothing is left to transfer, or StartTransfer reports false, a
                    // non-persistent import config is removed from the cache folder. The
                    // controller itself stays in m_controllers until a later removal.
                    if (!importController.GetControllers().Any() || !importController.StartTransfer())
                    {
                        if (!controller.TransferGroupConfig.IsPersistent)
                        {
                            m_transferGroupConfigManager.RemoveFromCacheFolder(importController.TransferGroupConfig.Id);
                        }
                    }
                }
            });
        }

#endregion

#region Tasks

        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Show Current Transfer Status")]
        public string ShowCurrentTransferStatus()
        {
            var builder = new StringBuilder();
            // Iterates a snapshot taken under the lock. Each group's ToString is followed by a
            // separator line.
            foreach (var archiveTransferGroupController in GetAllControllersSafe())
            {
                builder.AppendLine(archiveTransferGroupController.ToString());
                builder.AppendLine("***************************************************");
            }

            return builder.ToString();
        }

        /// <summary>
        /// Start transfer on all enabled streams
        /// </summary>
        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Force Start Transfer")]
        public string DebugForceStartTransfer(Guid transferGroupId)
        {
            // ForceStartTransfer only queues work, so the returned text is sent before the
            // transfer is actually started.
            ForceStartTransfer(transferGroupId);
            return "Force Start Transfer Group:\n" + transferGroupId;
        }

        /// <summary>
        /// Force stop a transfer where the enabled streams are currently transferring.
        /// </summary>
        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Force Stop Transfer")]
        public string DebugForceStopTransfer(Guid transferGroupId)
        {
            // CancelTransfer queues the cancellation on the worker thread. This reply only echoes
            // the requested id.
            CancelTransfer(transferGroupId);
            return "Force Stop Transfer Group:\n" + transferGroupId;
        }

        /// <summary>
        /// Delete the transfer markers of a transfer group.
        /// </summary>
        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Delete Transfer Markers")]
        public string DeleteTransferMarkers(Guid transferGroupId)
        {
            // Runs on the caller's thread, not the worker thread. Controllers are not touched;
            // only the persisted markers for the group are deleted.
            GlobalArchiveTransferContext.TransferStatusPersistence.DeleteTransferGroupData(transferGroupId);
            return "Delete Transfer Markers:\n" + transferGroupId;
        }

        /// <summary>
        /// Set transfer markers to UtcNow.
        /// This will cause the transfer group to transfer archives only from now on (no backlog).
        /// </summary>
        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Set Transfer Markers to UtcNow")]
        public string SetTransferMarkersToUtcNow(Guid transferGroupId)
        {
            // Every marker returned for the group is moved to the same utcNow value, and each
            // update is executed synchronously. If the result is not a List of TransferMarker, the
            // null-conditional skips the update entirely.
            var utcNow = DateTime.UtcNow;
            (Callflow.Execute(GlobalArchiveTransferContext.TransferStatusPersistence.GetLastTransferMarkers(transferGroupId, Guid.Empty, Guid.Empty)) as List<TransferMarker>)?.ForEach(m =>
               Callflow.Execute(GlobalArchiveTransferContext.TransferStatusPersistence.UpdateTransferMarker(m, utcNow)));

            return "Set Transfer Markers to: " + utcNow + "\n" + transferGroupId;
        }

        /// <summary>
        /// One record per waiting recipient. EndTime is the UTC time after which the query is
        /// answered one last time and dropped. LastTransferGroupsState holds the previous snapshot
        /// passed to TransferStateHelper.ToDataSet. Null means there is no previous snapshot.
        /// </summary>
        private class ActiveStateQuery
        {
            public DateTime EndTime
            {
                get;
                set;
            }

            public ArchiverTransferStateQuery Query
            {
                get;
                private set;
            }

            public List<TransferGroupState> LastTransferGroupsState
            {
                get;
                set;
            }

            public ActiveStateQuery(ArchiverTransferStateQuery query, DateTime endTime)
            {
                Query = query;
                EndTime = endTime;
                LastTransferGroupsState = null;
            }
        }

        /// <summary>
        /// Query transfer states from all transfer groups
        /// </summary>
        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Query\u00A0Transfer Status\u00A0Updates")]
        public string QueryStatusUpdates()
        {
            // The group list is empty, so BuildAndSendAnswers uses the all-groups branch. The
            // query runs for one hour.
            BeginStateQuery(new ArchiverTransferStateQuery(false, TimeSpan.FromHours(1), false, new List<Guid>()));

            return "Begin general transfer state query";
        }

        /// <summary>
        /// Queries the status updates.
        /// </summary>
        /// <param name="transferGroup">The transfer group.</param>
        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Query\u00A0Specific Transfer Updates")]
        public string QuerySpecificStatusUpdates(Guid transferGroup)
        {
            // A one-element group list sends BuildAndSendAnswers down the filtered branch, so only
            // this group's state is returned.
            BeginStateQuery(new ArchiverTransferStateQuery(true, TimeSpan.FromHours(1), false, new List<Guid>() { transferGroup }));

            return "Begin specific query for group " + transferGroup;
        }

        /// <summary>
        /// Restores the given backup set file.
        /// </summary>
        /// <param name="file">The backup set file.</param>
        [Lantedor.Diagnostics.Logging.UserCommand("Archiver Agent commands")]
        [DebugMethod(DisplayName = "Restore Backupset")]
        public string DebugRestoreBackupset(string file)
        {
            // A missing file returns an empty string and schedules nothing. Otherwise the restore
            // uses today's date as its name and a new group id. It covers the full MinValue to
            // MaxValue range with -1 for the last value. Zero protection makes BeginRestore set
            // protection to now. An empty collection id makes BeginRestore read it from the file.
            if (File.Exists(file))
            {
                BeginRestore(DateTime.Now.ToString("yyyy-MM-dd"), Guid.NewGuid(), new List<Restore> { new Restore(file, DateTime.MinValue, DateTime.MaxValue, -1) }, TimeSpan.Zero, Guid.Empty, Guid.Empty);
                return "Transfer Started on agent " + GlobalArchiveTransferContext.AgentId;
            }

            return "";
        }

        /// <summary>
        /// The bool argument is true when the query's EndTime has passed. That answer is the last
        /// one, because BuildAndSendAnswers then removes the query.
        /// </summary>
        public event VoidDelegate<IAsyncResult, bool> TransferStateQueryUpdated;

        void OnQueryTimer(Object sender, ElapsedEventArgs e)
        {
            // Elapsed fires on a thread-pool thread. The work is moved onto the worker thread,
            // which also mutates controllers.
            m_workerthread.Push(() =>
            {
                lock (m_lockTimer)
                {
                    if (m_listCurrentQueries.Any())
                    {
                        // Check if at least one group is in a state that isn't completed or idle.
                        bool isActiveState = m_controllers.Values.Any(x => TransferStateHelper.IsActive(x.Status)) || AnyActiveOrStateChangedEdgeTransfer();
                        if (isActiveState)
                        {
                            Logger.Debug?.Trace("OnQueryTime: Sending TransferState update to {0} recipients", m_listCurrentQueries.Count);

                            BuildAndSendAnswers(m_listCurrentQueries, m_controllers.Values);
                        }
                        else
                        {
                            Logger.Debug?.Trace("OnQueryTime: {0} recipients, but there isn't any active transfer => no need to send any TransferState", m_listCurrentQueries.Count);
                        }

                        // Active ticks re-arm at 3000 ms and idle ticks at 10000 ms. When the list
                        // is empty the method returns without Start, and the timer stays stopped
                        // until BeginStateQuery starts it again.
                        m_timerQuery.Interval = isActiveState ? ActiveStateUpdateInterval : IdleStateUpdateInterval;
                        m_timerQuery.Start();
                        return;
                    }
                    Logger.Debug?.Trace("No more queries to answer, stopping timer");
                }
            });
        }

        private bool AnyActiveOrStateChangedEdgeTransfer()
        {
            //Since the "edge status provider" depends on the database, we check if it has changed since last edge transfer check.
            //This is needed to stop the Query after all edge transfers are done.

            if (ReconnectArchiverDb())
            {
                // Reads every edge transfer row, without the null-start filter, to see whether
                // anything is running or has just finished.
                var edgeTransfers = ArchiverDatabase.EndGetData<EdgeTransferStatus>(
                    m_archiverDatabase.BeginGetData<EdgeTransferStatus>(
                    new EdgeTransferStatusCriteria { OnlyNullTransferStart = false },
                    new List<UniqueSource>(), null, null));

                // True when a row has started but not ended, or ended after the previous check.
                // For example, after a check at 10:00:00, a row ending at 10:00:02 returns true
                // once. On the next check, with no new rows, it returns false. The timestamp moves
                // forward either way, and false is returned when the database cannot connect.
                if (edgeTransfers.Any(x => (x.TransferStart.HasValue && !x.TransferEnd.HasValue)) ||
                    edgeTransfers.Any(x => x.TransferEnd.HasValue && x.TransferEnd > m_lastActiveEdgeTransferCheck))
                {
                    m_lastActiveEdgeTransferCheck = DateTime.UtcNow;
                    return true;
                }

                m_lastActiveEdgeTransferCheck = DateTime.UtcNow;
            }

            return false;
        }

        private void OnTransferGroupStatusChanged(object sender, TransferStateChangedEventArgs e)
        {
            m_workerthread.Push(() =>
            {
                Logger.Debug?.Trace("Transfer group status changed {0} to {1}", e.Id, e.TransferStateStatus);

                // A group that reaches Idle triggers retries for every other group. Warning groups
                // get RetryFailedTransfer, and Error groups get a fresh StartTransfer.
                if (e.TransferStateStatus == TransferStateStatus.Idle)
                {
                    foreach (var transferGroupControllerInError in m_controllers.Values.Where(x => x.Status == TransferStateStatus.Error || x.Status == TransferStateStatus.Warning))
                    {
                        // We found an error group. Try to start the transfer to retry
                        if (transferGroupControllerInError.Status == TransferStateStatus.Warning)
                        {
                            transferGroupControllerInError.RetryFailedTransfer();
                        }
                        else
                        {
                            transferGroupControllerInError.StartTransfer();
                        }
                    }
                }

                ArchiveTransferGroupController transferGroupController;
                lock (m_controllers)
                {
                    m_controllers.TryGetValue(e.Id, out transferGroupController);
                }

                if (transferGroupController != null)
                {

                    // A non-import, non-persistent group that goes Idle after Success or
                    // NotEnoughSpace is dropped from the cache folder.
                    if (transferGroupController.ArchiveTransferType != TransferGroup.Type.ImportTransfer
                        && e.TransferStateStatus == TransferStateStatus.Idle
                        && !transferGroupController.TransferGroupConfig.IsPersistent)
                    {
                        if (transferGroupController.LastTransferResult == TransferStateStatus.Success
                            || transferGroupController.LastTransferResult == TransferStateStatus.NotEnoughSpace)
                        {
                            m_transferGroupConfigManager.RemoveFromCacheFolder(transferGroupController.TransferGroupConfig.Id);
                        }
                    }

                    // Separately, a non-persistent group with no retry attempts left is dropped
                    // from the cache whatever its status. Both checks can call
                    // RemoveFromCacheFolder for the same group.
                    if (!transferGroupController.TransferGroupConfig.IsPersistent && !transferGroupController.HasMoreRetryAttemps())
                    {
                        m_transferGroupConfigManager.RemoveFromCacheFolder(transferGroupController.TransferGroupConfig.Id);
                    }

                    //  Force send update of current queries. So we don't wait for the 'OnQueryTimer' to be triggered. 
                    if (m_listCurrentQueries.Any())
                    {
                        Logger.TraceInformation("Force sending status update for group {0} (state:{1} lastResult:{2})", e.Id, e.TransferStateStatus, transferGroupController.LastTransferResult);
                        // A forced update containing only this group goes out right away instead
                        // of waiting for the next tick. Each query's stored snapshot becomes this
                        // one-group list.
                        BuildAndSendAnswers(m_listCurrentQueries, transferGroupController.ObjectToList(), true);
                    }

                    var transferGroupToRemove = new List<Guid>();

                    var controllers = GetAllControllersSafe();

                    // Removes old backup restore if we have more than X completed restores.
                    // Removes the X most recently completed restores
                    ArchiveTransferStaticConfiguration staticConfig = ArchiveTransferStaticConfiguration.Instance;
                    // Restore pruning keeps the newest completed restores. For example, with 3 to
                    // keep and 5 idle restores with real end times, ordering newest first and
                    // skipping 3 removes the 2 oldest. Restores whose end is still MinValue are
                    // never pruned here.
                    int completedRestoresToKeep = staticConfig.CompletedRestoresToKeep;

                    List<ArchiveTransferGroupController> completedRestores = controllers.Where(x => x.ArchiveTransferType == TransferGroup.Type.RestoreTransfer && x.Status == TransferStateStatus.Idle).ToList();

                    if (completedRestores.Count() > completedRestoresToKeep)
                    {
                        transferGroupToRemove.AddRange( completedRestores.Where(x => x.LastTransferEnd != DateTime.MinValue)
                            .OrderByDescending(x => x.LastTransferEnd)
                            .Skip(completedRestoresToKeep)
                            .Select(x => x.TransferGroupId));
                    }

                    // Also removes idle non-persistent groups that ended more than
                    // CompletedTemporaryDaysToKeep days ago. For example, with 7 days, an end
                    // before now minus 7 days qualifies. An idle group whose LastTransferEnd is
                    // MinValue also falls below this cutoff.
                    DateTime cutoffDate = DateTime.UtcNow.AddDays(-staticConfig.CompletedTemporaryDaysToKeep);
                    transferGroupToRemove.AddRange(controllers.Where(x => x.Status == TransferStateStatus.Idle && !x.TransferGroupConfig.IsPersistent && x.LastTransferEnd < cutoffDate).Select(x => x.TransferGroupId).ToList());

                    // Each removal goes through OnTransferGroupRemoved, which queues another work
                    // item. The removals therefore run after this one finishes, and an id listed
                    // twice is found only the first time.
                    transferGroupToRemove.ForEach(group => OnTransferGroupRemoved(this, new TransferGroupRemovedEventArgs(group)));

                    CheckHealthMessagesStatus();
                }
            });
        }

        private void OnTransferGroupHealthEvent(object sender, TransferGroupHealthEventEventArgs e)
        {
            // The try block covers only Push. Exceptions thrown later inside the lambda on the
            // worker thread are not caught by this handler.
            try
            {
                m_workerthread.Push(() =>
                {
                    // An empty name becomes the localized NoName string. A null name is not
                    // replaced.
                    var transferGroupPreviousName = e.TransferGroupName == string.Empty ? TLanguage.GetString((int)Strings.NoName) : e.TransferGroupName;
                    switch (e.ArchiveTransferType)
                    {
                        case TransferGroup.Type.EdgeTransfer:
                            // For group-level results, ServerNotAvailable, Failed,
                            // ServerAccessFailed and NotEnoughSpace count as failure. Any other
                            // result is reported as success to the trickling provider.
                            if (e.LastTransferResult == TransferStateStatus.ServerNotAvailable || e.LastTransferResult == TransferStateStatus.Failed
                                || e.LastTransferResult == TransferStateStatus.ServerAccessFailed || e.LastTransferResult == TransferStateStatus.NotEnoughSpace)
                            {
                                string message = string.Format(TLanguage.GetString(e.PartialFailure ? (int)Strings.HealthMessageSomeTrickledArchiveFailed : (int)Strings.HealthMessageTrickledArchiveFailed), transferGroupPreviousName);
                                if (e.PartialFailure)
                                {
                                    m_tricklingTransferGroupStatusProvider.RaiseTransferGroupTricklingPartialFailure(message);
                                }
                                else
                                {
                                    m_tricklingTransferGroupStatusProvider.RaiseTransferGroupTricklingFailure(message);
                                }
                            }
                            else
                            {
                                string message = string.Format(TLanguage.GetString((int)Strings.HealthMessageTrickledArchiveOk), transferGroupPreviousName);
                                m_tricklingTransferGroupStatusProvider.RaiseTransferGroupTricklingSuccess(message);
                            }
                            break;
                        case TransferGroup.Type.ArchiveConsolidation:
                            if (e.LastTransferResult == TransferStateStatus.ServerNotAvailable || e.LastTransferResult == TransferStateStatus.Failed
                                || e.LastTransferResult == TransferStateStatus.ServerAccessFailed || e.LastTransferResult == TransferStateStatus.NotEnoughSpace)
                            {
                                string message = string.Format(TLanguage.GetString(e.PartialFailure ? (int)Strings.ArchiveConsolidationSomeConsolidationFailed : (int)Strings.ArchiveConsolidationFailed), transferGroupPreviousName);
                                if (e.PartialFailure)
                                {
                                    m_consolidationTransferGroupStatusProvider.RaiseTransferGroupArchiveConsolidationPartialFailure(message);
                                }
                                else
                                {
                                    m_consolidationTransferGroupStatusProvider.RaiseTransferGroupArchiveConsolidationFailure(message);
                                }
                            }
                            else
                            {
                                string message = string.Format(TLanguage.GetString((int)Strings.ArchiveConsolidationOk), transferGroupPreviousName);
                                m_consolidationTransferGroupStatusProvider.RaiseTransferGroupArchiveConsolidationSuccess(message);
                            }
                            break;
                        case TransferGroup.Type.BackupTransfer:
                            if (e.LastTransferResult == TransferStateStatus.ServerNotAvailable || e.LastTransferResult == TransferStateStatus.Failed
                                || e.LastTransferResult == TransferStateStatus.ServerAccessFailed || e.LastTransferResult == TransferStateStatus.NotEnoughSpace)
                            {
                                // Backup groups have a single failure call. PartialFailure only
                                // picks the message text, while edge and consolidation groups also
                                // use a separate partial-failure call.
                                string message = string.Format(TLanguage.GetString(e.PartialFailure ? (int)Strings.HealthMessageSomeBackupFailed : (int)Strings.HealthMessageBackupFailed), transferGroupPreviousName);
                                m_backupTransferGroupStatusProvider.RaiseTransferGroupBackupFailure(message);
                            }
                            else
                            {
                                string message = string.Format(TLanguage.GetString((int)Strings.HealthMessageBackupOk), transferGroupPreviousName);
                                m_backupTransferGroupStatusProvider.RaiseTransferGroupBackupSuccess(message);
                            }
                            break;
                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Exception caught while logging archive transfer status health message for a transfer group.");
            }
        }

        private void OnTransferControllerHealthEvent(object sender, TransferControllerHealthEventEventArgs e)
        {
            try
            {
                m_workerthread.Push(() =>
                {
                    // With no subscriber, nothing is formatted. The event is invoked synchronously
                    // on the worker thread.
                    if (TransferStatusHealthEvent == null)
                    {
                        return;
                    }
                    var transferGroupName = e.TransferGroupName == string.Empty ? TLanguage.GetString((int)Strings.NoName) : e.TransferGroupName;

                    // Stopped is derived from the error code. It chooses the "stopped" message and
                    // sets the stopped flag only for edge and consolidation groups, never for
                    // backup.
                    bool stopped = e.ErrorCode == TransferResultCode.Stopped;

                    switch (e.ArchiveTransferType)
                    {
                        case TransferGroup.Type.EdgeTransfer:
                            // At camera level only Failed and NotEnoughSpace count as failure.
                            // ServerNotAvailable, for example, produces the OK message here even
                            // though it fails at group level.
                            if (e.LastTransferResult == TransferStateStatus.Failed || e.LastTransferResult == TransferStateStatus.NotEnoughSpace)
                            {
                                // The non-stopped text joins the resource for the error code's
                                // enumeration attribute, " - ", and the group-formatted edge
                                // archiving error.
                                var errorCodeDescription = stopped ? string.Format(TLanguage.GetString((int)Strings.HealthErrorEdgeArchivingStopped), transferGroupName) : TLanguage.GetString(e.ErrorCode.GetEnumerationAttribute().ResourceId) + " - " + string.Format(TLanguage.GetString((int)Strings.HealthErrorEdgeArchiving), transferGroupName);

                                TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(e.ArchiveTransferType, e.GroupId, transferGroupName, false, stopped, errorCodeDescription, e.CollectionId));
                            }
                            else
                            {
                                var errorCodeDescription = string.Format(TLanguage.GetString((int)Strings.HealthMessageEdgeArchivedOk), transferGroupName);
                                TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(e.ArchiveTransferType, e.GroupId, transferGroupName, true, false, errorCodeDescription, e.CollectionId));
                            }
                            break;
                        case TransferGroup.Type.ArchiveConsolidation:
                            if (e.LastTransferResult == TransferStateStatus.Failed || e.LastTransferResult == TransferStateStatus.NotEnoughSpace)
                            {
                                // Consolidation failures use the same HealthErrorEdgeArchiving
                                // suffix as edge groups. Only the stopped text differs.
                                var errorCodeDescription = stopped ? string.Format(TLanguage.GetString((int)Strings.ArchiveConsolidationStopped), transferGroupName) : TLanguage.GetString(e.ErrorCode.GetEnumerationAttribute().ResourceId) + " - " + string.Format(TLanguage.GetString((int)Strings.HealthErrorEdgeArchiving), transferGroupName);
                                TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(e.ArchiveTransferType, e.GroupId, transferGroupName, false, stopped, errorCodeDescription, e.CollectionId));
                            }
                            else
                            {
                                var errorCodeDescription = string.Format(TLanguage.GetString((int)Strings.ArchiveConsolidationCameraOk), transferGroupName);
                                TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(e.ArchiveTransferType, e.GroupId, transferGroupName, true, false, errorCodeDescription, e.CollectionId));
                            }
                            break;
                        case TransferGroup.Type.BackupTransfer:
                            if (e.LastTransferResult == TransferStateStatus.Failed || e.LastTransferResult == TransferStateStatus.NotEnoughSpace)
                            {
                                var errorCodeDescription = TLanguage.GetString(e.ErrorCode.GetEnumerationAttribute().ResourceId) + " - " + string.Format(TLanguage.GetString((int)Strings.HealthErrorEdgeArchiving), transferGroupName);
                                TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(e.ArchiveTransferType, e.GroupId, transferGroupName, false, false, errorCodeDescription, e.CollectionId));
                            }
                            else
                            {
                                var errorCodeDescription = string.Format(TLanguage.GetString((int)Strings.HealthMessageGroupBackedUpOk), transferGroupName);
                                TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(e.ArchiveTransferType, e.GroupId, transferGroupName, true, false, errorCodeDescription, e.CollectionId));
                            }
                            break;
                        default:
                            break;
                    }
                });
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Exception caught while logging archive transfer status health message for one camera.");
            }
        }

        /// <summary>
        /// Builds the transfer states and sends them to the waiting queries
        /// </summary>
        private void BuildAndSendAnswers(List<ActiveStateQuery> listQueries, IEnumerable<ArchiveTransferGroupController> controllers, bool isForceUpdate = false)
        {
            // There are three phases: build one TransferGroupState per controller, append edge
            // groups computed from the database, then answer each query and drop expired ones. A
            // failure for one group or one query is logged and skipped, so the others still get
            // answers.
            var transferGroupState = new List<TransferGroupState>();
            foreach (var transferGroup in controllers)
            {
                try
                {
                    var groupState = new TransferGroupState(transferGroup.TransferGroupId, transferGroup.TransferGroupName, transferGroup.ArchiveTransferType)
                    {
                        Status = transferGroup.Status,
                        NextTransferStart = transferGroup.NextTransferStart,
                        LastTransferStatus = transferGroup.LastTransferResult,
                        LastTransferStart = transferGroup.LastTransferStart,
                        LastTransferEnd = transferGroup.LastTransferEnd,
                        RequestingUser = transferGroup.RequestingUser
                    };

                    var transferControllers = transferGroup.GetControllers();
                    var completedTransferControllers = transferGroup.CompletedTransferControllersList;

                    // Completed transfer controllers are appended, so finished sources still
                    // appear in the reported state.
                    if (completedTransferControllers != null && completedTransferControllers.Count > 0)
                    {
                        transferControllers.AddRange(completedTransferControllers);
                    }

                    if (transferGroup.ArchiveTransferType == TransferGroup.Type.RestoreTransfer)
                    {
                        // Restore sources are merged per CollectionId. For example, two files at
                        // progress 100 and 50 give 75. Status and last status take the highest
                        // enum value. The start is the earliest real start. The end is the latest
                        // end only when all files are Idle. Bitrate sums only the transferring
                        // files. ErrorDetails comes from a file carrying the highest error code.
                        foreach (var fileController in transferControllers.GroupBy(x => x.CollectionId, x => x, (key, g) => new { Key = key, Files = g.ToList() }))
                        {
                            TransferResultCode maxErrCode = fileController.Files.Max(x => x.ErrorCode);
                            groupState.TransferSourceStates.Add(new TransferSourceState(fileController.Key)
                            {
                                Collection = fileController.Key,
                                CameraName = fileController.Files.First().CameraName,
                                CurrentFile = fileController.Files.Where(x => x.Status == TransferStateStatus.Transferring).Select(y => y.CurrentFile).FirstOrDefault(),
                                Status = fileController.Files.Max(x => x.Status),
                                LastTransferStart = fileController.Files.All(x => x.LastTransferStart == DateTime.MinValue) ? DateTime.MinValue : fileController.Files.Where(x => x.LastTransferStart != DateTime.MinValue).Min(x => x.LastTransferStart),
                                LastTransferEnd = fileController.Files.All(x => x.Status == TransferStateStatus.Idle) ? fileController.Files.Max(x => x.LastTransferEnd) : DateTime.MinValue,
                                Progression = fileController.Files.Average(x => x.Progression),
                                Bitrate = fileController.Files.Where(x => x.Status == TransferStateStatus.Transferring).Select(x => x.Bitrate).Sum(),
                                TransferedDataSize = fileController.Files.Sum(x => x.TransferedDataSize),
                                LastTransferStatus = fileController.Files.Max(x => x.LastTransferResult),
                                ErrorCode = (int)maxErrCode,
                                ErrorDetails = fileController.Files.Where(x => x.ErrorCode == maxErrCode).Select(x => x.ErrorDetails).FirstOrDefault()
                            });
                        }
                    }
                    else if (transferGroup.ArchiveTransferType == TransferGroup.Type.ImportTransfer)
                    {
                        foreach (var transferController in transferControllers)
                        {
                            groupState.TransferSourceStates.Add(new TransferSourceState(transferController));
                        }
                    }
                    else
                    {
                        foreach (var transferController in transferControllers)
                        {
                            // Non-import, non-restore sources get a blank camera name and carry
                            // LastCreatedFiles. Import sources are copied through the
                            // TransferSourceState constructor alone.
                            groupState.TransferSourceStates.Add(new TransferSourceState(transferController) { CameraName = string.Empty, LastCreatedFiles = transferController.LastCreatedFiles });
                        }
                    }

                    // Compute transfer group stats
                    if (groupState.TransferSourceStates.Any())
                    {
                        // Progression is the plain mean over sources. For example, 100 and 0 give
                        // 50. Bitrate is summed over transferring sources only and left unset when
                        // none are transferring. Data size sums every source.
                        groupState.Progression = groupState.TransferSourceStates.Average(x => x.Progression);
                        if (groupState.TransferSourceStates.Any(y => y.Status == TransferStateStatus.Transferring))
                        {
                            groupState.Bitrate = groupState.TransferSourceStates.Where(y => y.Status == TransferStateStatus.Transferring).Select(x => x.Bitrate).Sum();
                        }
                        groupState.TransferedDataSize = groupState.TransferSourceStates.Sum(x => x.TransferedDataSize);
                    }

                    transferGroupState.Add(groupState);
                }
                catch (Exception ex)
                {
                    Logger.TraceError(ex, "Exception caught while gathering query result.");
                }
            }

            // Add edge group state to query
            if (m_lastEdgeTransferConfig?.EdgeTransferEncoders != null)
            {
                try
                {
                    foreach (var edgeEncoder in m_lastEncoderHealthStatusUpdate.Keys.ToList())
                    {
                        if (!m_lastEdgeTransferConfig.EdgeTransferEncoders.Select(x => x.Encoder).Contains(edgeEncoder))
                        {
                            // An edge encoder was removed. Remove it from m_lastEncoderHealthStatusUpdate
                            m_lastEncoderHealthStatusUpdate.Remove(edgeEncoder);
                        }
                    }

                    var edgeTransferStates = new Dictionary<Guid, TransferGroupState>();

                    foreach (var edgeTransferEncoder in m_lastEdgeTransferConfig.EdgeTransferEncoders)
                    {
                        // A null state, from an empty encoder id or an encoder without a camera
                        // mapping, leaves the encoder out of every group.
                        var transferSourceState = GetEdgeEncoderTransferSourceState(edgeTransferEncoder);
                        if (transferSourceState != null)
                        {
                            var groupId = edgeTransferEncoder.Group;

                            if (!edgeTransferStates.ContainsKey(groupId))
                            {
                                // Edge groups are built from the encoders' Group ids and typed
                                // UnitTrickling. The name comes from the edge configuration, or is
                                // empty when not found.
                                edgeTransferStates[groupId] = new TransferGroupState(groupId, GetEdgeTransferGroupName(groupId), TransferGroup.Type.UnitTrickling);
                            }

                            edgeTransferStates[groupId].TransferSourceStates.Add(transferSourceState);

                            // The first time an encoder is seen, its health timestamp is set to
                            // now. Only transfers ending after that moment are reported by
                            // LogCameraEdgeTricklingHealthEvent.
                            if (!m_lastEncoderHealthStatusUpdate.ContainsKey(edgeTransferEncoder.Encoder))
                            {
                                m_lastEncoderHealthStatusUpdate[edgeTransferEncoder.Encoder] = DateTime.UtcNow;
                            }

                            LogCameraEdgeTricklingHealthEvent(edgeTransferEncoder.Encoder, edgeTransferEncoder.Group, transferSourceState.Status, transferSourceState.LastTransferStatus, transferSourceState.LastTransferEnd);
                        }
                    }

                    // Group timestamps are dropped for groups that produced no source this pass. A
                    // group that reappears is treated as new.
                    foreach (var edgeGroup in m_lastEdgeGroupHealthStatusUpdate.Keys.ToList())
                    {
                        if (!edgeTransferStates.Keys.Contains(edgeGroup))
                        {
                            // An edge group was removed. Remove it from m_lastEdgeGroupHealthStatusUpdate
                            m_lastEdgeGroupHealthStatusUpdate.Remove(edgeGroup);
                        }
                    }

                    foreach (KeyValuePair<Guid, TransferGroupState> entry in edgeTransferStates)
                    {
                        // Each edge group is non-empty because it is only created when a source is
                        // added, which ComputeEdgeGroupStats needs for Min and Max. Its timestamp
                        // is seeded just before LogEdgeTransferGroupHealthEvent indexes it.
                        ComputeEdgeGroupStats(entry.Value, entry.Key);

                        Logger.TracePerformance("Adding edge group to query results:\n" + entry.Value.ToString());
                        transferGroupState.Add(entry.Value);

                        if (!m_lastEdgeGroupHealthStatusUpdate.ContainsKey(entry.Key))
                        {
                            m_lastEdgeGroupHealthStatusUpdate[entry.Key] = DateTime.UtcNow;
                        }

                        LogEdgeTransferGroupHealthEvent(entry.Value);
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceError(ex, "Exception caught while gathering query result for edge groups.");
                }
            }

            // A single `now` decides both the isFinished flag and the removal below, so the query
            // told it is finished is exactly the one removed.
            var now = DateTime.UtcNow;

            // Compute and send result for all destination
            foreach (var query in listQueries)
            {
                try
                {
                    var specificGroupsToQuery = query.Query.SpecificGroupsToQuery;
                    VideoTransferStateDataSet result;

                    if (!specificGroupsToQuery.Any())
                    {
                        // Unfiltered queries pass OnlyActiveTransfer and the force flag. The
                        // filtered call below passes neither, only the groups listed in the query.
                        result = TransferStateHelper.ToDataSet(transferGroupState, query.LastTransferGroupsState, query.Query.OnlyActiveTransfer, isForceUpdate);
                    }
                    else
                    {
                        result = TransferStateHelper.ToDataSet(transferGroupState.Where(x => specificGroupsToQuery.Contains(x.GroupId)), query.LastTransferGroupsState);
                    }

                    // The full unfiltered list is stored as the query's snapshot, even for
                    // filtered queries. The next ToDataSet call compares against it.
                    query.LastTransferGroupsState = transferGroupState;

                    // The result is completed before the event is raised. EndStateQuery called
                    // from the handler therefore finds IsCompleted true and returns the dataset.
                    var asyncResult = new AsyncResult<VideoTransferStateDataSet>(null, query.Query);
                    asyncResult.Complete(result);

                    InvokeTransferStateQueryUpdated(asyncResult, query.EndTime <= now);
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Exception caught while generating query result.");
                }
            }

            if (Logger.IsDebugEnabled)
            {
                var sb = new StringBuilder();
                sb.AppendLine("Destinations:");
                foreach (var current in listQueries)
                {
                    sb.AppendLine("SourceApp:" + current.Query.SourceApplication
                        + " Specific:" + current.Query.SpecificGroupsToQuery.Any()
                        + " QueryEnd:" + current.EndTime.ToLocalTime()
                        + " WillBeRemoved:" + (current.EndTime <= now));
                    if (current.Query.SpecificGroupsToQuery.Any())
                    {
                        sb.AppendLine("\t" + current.Query.SpecificGroupsToQuery.StringJoin(", "));
                    }
                }

                // When debug tracing is on, the recipients and a one-line summary of each group
                // are traced. Recipients about to be dropped are marked WillBeRemoved.
                Logger.TraceDebug(new TraceEntry(sb.ToString())
                { DetailedMessage = transferGroupState.Select(x => "GroupId:" + x.GroupId + " '" + x.GroupName + "' " + x.Progression + "% status" + x.Status + " lastResult:" + x.LastTransferStatus).StringJoin("\n") });
            }

            // Remove queries that are done
            listQueries.RemoveAll(x => x.EndTime <= now);
        }

        private string GetEdgeTransferGroupName(Guid groupId)

        {
            // Returns an empty string when the group key is missing. Health logging later replaces
            // an empty name with NoName.
            var edgeTransferGroup = m_lastEdgeTransferConfig.EdgeTransferGroups.FirstOrDefault(group => group.GroupKey == groupId);


            return edgeTransferGroup != null ? edgeTransferGroup.GroupName : "";
        }

        private TransferSourceState GetEdgeEncoderTransferSourceState(IEdgeTransferEncoder edgeTransferEncoder)
        {
            // An empty encoder id, or one absent from m_edgeEncoderToCameraMapping, yields null,
            // and callers skip such encoders.
            if (edgeTransferEncoder.Encoder == Guid.Empty)
                return null;

            var encoderGuid = edgeTransferEncoder.Encoder;
            var transferSourceState = new TransferSourceState(encoderGuid);

            if (!m_edgeEncoderToCameraMapping.ContainsKey(encoderGuid))
            {
                Logger.TraceWarning($"edge encoder {encoderGuid} has no camera mapped in the dictionary");
                return null;
            }

            transferSourceState.Collection = encoderGuid;
            transferSourceState.CameraName = ((EdgeTransferEncoder)edgeTransferEncoder).CameraName;
            transferSourceState.LastTransferStatus = TransferStateStatus.None;


            if (ReconnectArchiverDb())
            {
                // First query, with OnlyNullTransferStart set: any matching row marks the encoder
                // as Error, and the second query is skipped. When the database is unreachable, the
                // state keeps only its identity fields with LastTransferStatus None.
                if (ArchiverDatabase.EndGetData<EdgeTransferStatus>(
                    m_archiverDatabase.BeginGetData<EdgeTransferStatus>(
                        new EdgeTransferStatusCriteria
                        {
                            Encoder = encoderGuid, Usage = edgeTransferEncoder.Usage, TransferGroupId = edgeTransferEncoder.Group, OnlyNullTransferStart = true
                        },
                        new List<UniqueSource>(), null, null)).Any())
                {
                    transferSourceState.Status = TransferStateStatus.Error;
                }
                else
                {
                    // Second query without that flag. The first row returned is taken as the
                    // encoder's current transfer, and no rows means Idle with no figures.
                    var edgeTransferResult = ArchiverDatabase.EndGetData<EdgeTransferStatus>(
                        m_archiverDatabase.BeginGetData<EdgeTransferStatus>(
                            new EdgeTransferStatusCriteria {
                                Encoder = encoderGuid, Usage = edgeTransferEncoder.Usage, TransferGroupId = edgeTransferEncoder.Group, OnlyNullTransferStart = false }, new List<UniqueSource>(), null, null));

                    if (edgeTransferResult.Any())
                    {
                        var recentTransfer = edgeTransferResult.First();
                        transferSourceState.LastTransferStart = recentTransfer.TransferStart ?? DateTime.MinValue;
                        if (recentTransfer.TransferEnd != null)
                        {
                            transferSourceState.Status = TransferStateStatus.Idle;
                            transferSourceState.LastTransferEnd = recentTransfer.TransferEnd.Value;
                            TransferStateStatus recentTransferResult;
                            // The Result text is parsed case-insensitively. On failure,
                            // Enum.TryParse leaves the enum's default value.
                            Enum.TryParse(recentTransfer.Result, true, out recentTransferResult);
                            transferSourceState.ErrorCode = (int)EdgeTransferDetailToErrorCode(recentTransfer.Details);
                            // ServerNotAvailable combined with a detail that maps to
                            // ArchiveNotFound (NOVIDEO or NOSEQUENCE) is reported as Success. For
                            // example, Result "ServerNotAvailable" with Details "NOVIDEO" gives
                            // Success. Any other combination keeps the parsed result.
                            transferSourceState.LastTransferStatus = ((recentTransferResult == TransferStateStatus.ServerNotAvailable) && transferSourceState.ErrorCode == (int)TransferResultCode.ArchiveNotFound) ? TransferStateStatus.Success : recentTransferResult;
                            transferSourceState.ErrorDetails = recentTransfer.Details;
                        }
                        else
                        {
                            transferSourceState.Status = TransferStateStatus.Transferring;
                            transferSourceState.LastTransferEnd = DateTime.MinValue;
                            transferSourceState.LastTransferStatus = TransferStateStatus.None;
                        }

                        // Rate, byte count, progress and details are copied for both ended and
                        // running rows, so a running transfer still reports live figures.
                        transferSourceState.Bitrate = recentTransfer.TransferRate;
                        transferSourceState.TransferedDataSize = recentTransfer.TransferedBytes;
                        transferSourceState.Progression = recentTransfer.Progress;
                        transferSourceState.ErrorDetails = recentTransfer.Details;
                    }
                    else
                    {
                        transferSourceState.Status = TransferStateStatus.Idle;
                    }
                }
            }

            return transferSourceState;
        }

        private void ComputeEdgeGroupStats(TransferGroupState edgeGroupState, Guid groupId)
        {
            // Min start and max end are computed first. Both are overwritten below by the source
            // with the latest start and the source with the latest end respectively.
            edgeGroupState.LastTransferStart = edgeGroupState.TransferSourceStates.Min(x => x.LastTransferStart);
            edgeGroupState.LastTransferEnd = edgeGroupState.TransferSourceStates.Max(x => x.LastTransferEnd);
            edgeGroupState.Progression = edgeGroupState.TransferSourceStates.Average(x => x.Progression);
            edgeGroupState.Bitrate = edgeGroupState.TransferSourceStates.Select(x => x.Bitrate).Sum();
            edgeGroupState.TransferedDataSize = edgeGroupState.TransferSourceStates.Sum(x => x.TransferedDataSize);
            var isIdle = edgeGroupState.TransferSourceStates.All(x => x.Status == TransferStateStatus.Idle);
            var hasErrors = edgeGroupState.TransferSourceStates.Any(x => x.Status == TransferStateStatus.Idle && !x.LastTransferSucceeded);
            // All sources Idle gives Idle. Otherwise, any Idle source whose last transfer did not
            // succeed gives Failed, and the rest give Transferring. For example, A idle-failed
            // with B transferring gives Failed, while A idle-ok with B transferring gives
            // Transferring.
            edgeGroupState.Status = isIdle ? TransferStateStatus.Idle : hasErrors ? TransferStateStatus.Failed : TransferStateStatus.Transferring;

            var recentTransferSourceState = edgeGroupState.TransferSourceStates.OrderByDescending(x => x.LastTransferStart).FirstOrDefault();
            if (recentTransferSourceState != null)
            {
                edgeGroupState.LastTransferStart = recentTransferSourceState.LastTransferStart;
            }

            var recentTransfersDone = edgeGroupState.TransferSourceStates.OrderByDescending(x => x.LastTransferEnd).FirstOrDefault();
            if (recentTransfersDone != null)
            {
                edgeGroupState.LastTransferEnd = recentTransfersDone.LastTransferEnd;
            }

            var edgeGroupNextTransferStart = DateTime.MinValue;

            // The next start is taken from the first database row's NextTransfer. When that is
            // missing or the database is unreachable, it falls back to the schedule in the edge
            // group configuration.
            if (ReconnectArchiverDb())
            {
                var recentEdgeTransfer = ArchiverDatabase.EndGetData<EdgeTransferStatus>(m_archiverDatabase.BeginGetData<EdgeTransferStatus>(new EdgeTransferStatusCriteria { TransferGroupId = groupId, OnlyNullTransferStart = false }, new List<UniqueSource>(), null, null));

                if (recentEdgeTransfer.Any())
                {
                    edgeGroupNextTransferStart = recentEdgeTransfer.First().NextTransfer ?? DateTime.MinValue;
                }
            }

            if (edgeGroupNextTransferStart == DateTime.MinValue)
            {
                var edgeTransferGroupconfig = m_lastEdgeTransferConfig.EdgeTransferGroups.FirstOrDefault(x => x.GroupKey == groupId);
                edgeGroupNextTransferStart = ComputeNextStartTime(edgeTransferGroupconfig);
            }

            edgeGroupState.NextTransferStart = edgeGroupNextTransferStart;

            // Precedence: all None gives None, any NotEnoughSpace gives NotEnoughSpace, then any
            // Failed gives Failed. Otherwise, if any end time exists, the result is Success only
            // when every source succeeded. If no branch matches, the previous value is kept.
            if (edgeGroupState.TransferSourceStates.All(x => x.LastTransferStatus == TransferStateStatus.None))
            {
                edgeGroupState.LastTransferStatus = TransferStateStatus.None;
            }
            else if (edgeGroupState.TransferSourceStates.Any(x => x.LastTransferStatus == TransferStateStatus.NotEnoughSpace))
            {
                edgeGroupState.LastTransferStatus = TransferStateStatus.NotEnoughSpace;
            }
            else if (edgeGroupState.TransferSourceStates.Any(x => x.LastTransferStatus == TransferStateStatus.Failed))
            {
                edgeGroupState.LastTransferStatus = TransferStateStatus.Failed;
            }
            else if (edgeGroupState.LastTransferEnd != DateTime.MinValue)
            {
                edgeGroupState.LastTransferStatus = edgeGroupState.TransferSourceStates.All(x => x.LastTransferSucceeded) ? TransferStateStatus.Success : TransferStateStatus.Failed;
            }
        }

        private DateTime ComputeNextStartTime(IEdgeTransferGroup config)
        {
            // When the NextStartExecution bit is clear in AllBlnValues, MinValue is returned,
            // meaning no scheduled start.
            if ((config.AllBlnValues & (int)EdgeTransfer.EdgeTransferEncoderGroupValues.NextStartExecution) == 0)
            {
                return DateTime.MinValue;
            }

            var configDateLocal = config.ScheduleConfigTime.ToLocalTime();
            var now = DateTime.Now;
            var nowDateLocal = now.Date;
            // This fallback is the current local time. It is returned, converted to UTC, for a
            // schedule unit the switch does not handle.
            var nextTransferStart = DateTime.Now;

            switch ((EdgeTransfer.ScheduleType)config.ScheduleTimeUnit)
            {
                case EdgeTransfer.ScheduleType.Weeks:
                    // Weekly: today at the configured hour and minute, moved to tomorrow if
                    // already past, then advanced up to 7 days until the weekday's bit is set. Bit
                    // 0 is Sunday. For example, on Wednesday at 14:00 with a 09:30 start and only
                    // bit 5 set, Thursday 09:30 moves to Friday 09:30.
                    nextTransferStart = nowDateLocal + TimeSpan.FromHours(config.TimeIntervalStartHour) + TimeSpan.FromMinutes(config.TimeIntervalStartMin);
                    if (nextTransferStart < now)
                    {
                        nextTransferStart += TimeSpan.FromDays(1);
                    }
                    var daysOfWeek = new BitArray(new[] { config.SelectedDaysOfWeek });
                    if (!daysOfWeek.Get((int)nextTransferStart.DayOfWeek))
                    {
                        for (var i = 1; i <= 7; i++)//arbitrary value. we've selected every day, with a timeframe we'll get in a day, so it's unnecessary to loop over 30 days, because it would cause performance issues
                        {
                            nextTransferStart += TimeSpan.FromDays(1);
                            if (daysOfWeek.Get((int)nextTransferStart.DayOfWeek))
                            {
                                break;
                            }
                        }
                    }
                    break;
                case EdgeTransfer.ScheduleType.Days:
                    // Daily works like weekly without the weekday bits. For example, a 09:30 start
                    // at 14:00 gives tomorrow 09:30.
                    nextTransferStart = nowDateLocal + TimeSpan.FromHours(config.TimeIntervalStartHour) + TimeSpan.FromMinutes(config.TimeIntervalStartMin);
                    if (nextTransferStart < now)
                    {
                        nextTransferStart += TimeSpan.FromDays(1);
                    }

                    break;
                case EdgeTransfer.ScheduleType.Hours:
                    // Hours adds NbTimeInterval hours to the configured time and truncates to the
                    // hour. For example, 08:20 plus 2 hours gives 10:00. Minutes adds
                    // NbTimeInterval minutes with no truncation.
                    nextTransferStart = configDateLocal + TimeSpan.FromHours(config.NbTimeInterval);
                    nextTransferStart = new DateTime(nextTransferStart.Year, nextTransferStart.Month, nextTransferStart.Day, nextTransferStart.Hour, 0, 0);
                    break;
                case EdgeTransfer.ScheduleType.Minutes:
                    nextTransferStart = configDateLocal + TimeSpan.FromMinutes(config.NbTimeInterval);
                    break;
            }

            return nextTransferStart.ToUniversalTime();
        }

        void InvokeTransferStateQueryUpdated(IAsyncResult result, bool isFinished)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate to invoke.
            var transferStateQueryUpdated = TransferStateQueryUpdated;
            if (transferStateQueryUpdated != null)
            {
                transferStateQueryUpdated(result, isFinished);
            }
        }

        private void LogEdgeTransferGroupHealthEvent(TransferGroupState transferGroupState)
        {
            try
            {
                // Only Idle groups are reported. The next check requires every source to have
                // ended after the group's last report. For example, with a report at 10:00 and
                // sources ending at 10:05 and 09:50, nothing is sent until the second source ends
                // again after 10:00.
                if (transferGroupState == null || transferGroupState.Status != TransferStateStatus.Idle)
                {
                    return;
                }

                if (transferGroupState.TransferSourceStates.Any(x => x.LastTransferEnd < m_lastEdgeGroupHealthStatusUpdate[transferGroupState.GroupId]))
                {
                    return;
                }

                // A partial failure is a Failed group in which at least one source still
                // succeeded. That chooses the "some failed" text and the partial-failure provider
                // call.
                bool partialFailure = transferGroupState.LastTransferStatus == TransferStateStatus.Failed && transferGroupState.TransferSourceStates.Any(x => x.LastTransferSucceeded);
                var groupName = transferGroupState.GroupName == string.Empty ? TLanguage.GetString((int)Strings.NoName) : transferGroupState.GroupName;

                string message;
                if (transferGroupState.LastTransferStatus == TransferStateStatus.Failed)
                {
                    message = string.Format(TLanguage.GetString(partialFailure ? (int)Strings.HealthMessageSomeUnitTrickledArchiveFailed : (int)Strings.HealthMessageUnitTrickledArchiveFailed), groupName);
                    if (partialFailure)
                    {
                        m_edgeTransferGroupStatusProvider.RaiseTransferGroupTricklingPartialFailure(message);
                    }
                    else
                    {
                        m_edgeTransferGroupStatusProvider.RaiseTransferGroupTricklingFailure(message);
                    }
                }
                else
                {
                    message = string.Format(TLanguage.GetString((int)Strings.HealthMessageUnitTrickledArchiveOk), groupName);
                    m_edgeTransferGroupStatusProvider.RaiseTransferGroupTricklingSuccess(message);
                }

                // Moving the timestamp to now suppresses repeats of the same result on later
                // polling ticks.
                m_lastEdgeGroupHealthStatusUpdate[transferGroupState.GroupId] = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Exception caught while logging unit trickling status health message for an edge transfer group.");
            }
        }

        private void LogCameraEdgeTricklingHealthEvent(Guid encoder, Guid group, TransferStateStatus currentState, TransferStateStatus lastResult, DateTime lastTransferEnd)
        {
            try
            {
                if (TransferStatusHealthEvent == null)
                {
                    return;
                }

                // Per-encoder events need a subscriber, a non-empty encoder, an Idle state, a real
                // result and an edge configuration. A transfer that ended before this encoder's
                // last report is skipped below.
                if (encoder == Guid.Empty || currentState != TransferStateStatus.Idle || lastResult == TransferStateStatus.None || m_lastEdgeTransferConfig == null)
                {
                    return;
                }

                if (lastTransferEnd < m_lastEncoderHealthStatusUpdate[encoder])
                {
                    return;
                }

                // First throws when the group is missing from the configuration. The catch then
                // logs a warning and no event is raised.
                var groupName = m_lastEdgeTransferConfig.EdgeTransferGroups.First(g => g.GroupKey == group).GroupName;
                groupName = groupName == string.Empty ? TLanguage.GetString((int)Strings.NoName) : groupName;
                // The camera guid from the mapping is reported when known; otherwise the encoder
                // guid is used.
                var camera = m_edgeEncoderToCameraMapping.ContainsKey(encoder) ? m_edgeEncoderToCameraMapping[encoder] : encoder;

                string description;
                if (lastResult != TransferStateStatus.Success)
                {
                    // A non-success result text combines its enumeration attribute resource, " -
                    // ", and the group-formatted edge archiving error.
                    description = TLanguage.GetString(lastResult.GetEnumerationAttribute().ResourceId) + " - " + string.Format(TLanguage.GetString((int)Strings.HealthErrorEdgeArchiving), groupName);
                    TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(TransferGroup.Type.UnitTrickling, group, groupName, false, false, description, camera));
                }
                else
                {
                    description = string.Format(TLanguage.GetString((int)Strings.HealthMessageUnitArchivedOk), groupName);
                    TransferStatusHealthEvent(this, new TransferStatusHealthEventArgs(TransferGroup.Type.UnitTrickling, group, groupName, true, false, description, camera));
                }

                m_lastEncoderHealthStatusUpdate[encoder] = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Exception caught while logging archive transfer status health message for one edge unit.");
            }
        }

        /// <summary>
        /// Begins the state query.
        /// </summary>
        /// <param name="transferStateQuery">The transfer state query.</param>
        public void BeginStateQuery(IArchiverTransferStateQuery transferStateQuery)
        {
            // Requests are matched by source application, context, the same ordered group list and
            // the details flag. For example, a 60-minute query received at 10:00 ends at 11:00.
            // The same query repeated at 10:30 extends it to 11:30 and clears the snapshot.
            m_workerthread.Push(() =>
            {
                try
                {
                    var stateQuery = transferStateQuery as ArchiverTransferStateQuery;
                    Guard.ArgumentNotNull(stateQuery, nameof(stateQuery));
                    Logger.TraceInformation("Received transfer state query with duration: " + transferStateQuery.QueryTotalDuration.TotalMinutes +
                        "min OnlyActive:" + transferStateQuery.OnlyActiveTransfer + " from:" + transferStateQuery.SourceApplication);

                    if (stateQuery != null)
                    {
                        lock (m_lockTimer)
                        {
                            var endTime = DateTime.UtcNow + stateQuery.QueryTotalDuration;
                            //  Find ActiveQuery if it already exists
                            var currentQuery = m_listCurrentQueries.FirstOrDefault(x =>
                                x.Query.SourceApplication == stateQuery.SourceApplication
                                && x.Query.QueryContext == stateQuery.QueryContext
                                && x.Query.SpecificGroupsToQuery.SequenceEqual(stateQuery.SpecificGroupsToQuery)
                                && x.Query.IsDetailsQuery == stateQuery.IsDetailsQuery);
                            if (currentQuery == null)
                            {
                                //  Add Query if it's not already existing
                                currentQuery = new ActiveStateQuery(stateQuery, endTime);
                                m_listCurrentQueries.Add(currentQuery);
                            }
                            else if (currentQuery.EndTime < endTime)
                            {
                                //  if the current query already exists, just extend its time
                                currentQuery.EndTime = endTime;
                                currentQuery.LastTransferGroupsState = null;
                            }

                            //Send initial delta data
                            BuildAndSendAnswers(currentQuery.ObjectToList(), m_controllers.Values, true);

                            m_timerQuery.Start();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Exception while querying state");
                }
            });
        }

        /// <summary>
        /// Cancels the state query.
        /// </summary>
        /// <param name="query">The query.</param>
        public void CancelQuery(IArchiverQuery query)
        {
            // Uses the same matching rules as BeginStateQuery. Removing the last query lets the
            // timer lapse at its next tick without re-arming.
            m_workerthread.Push(() =>
            {
                var transferStateQuery = query as ArchiverTransferStateQuery;
                if (transferStateQuery != null)
                {
                    Logger.TraceInformation("CancelQuery context #{0}: " + transferStateQuery, transferStateQuery.QueryContext);
                    lock (m_lockTimer)
                    {
                        var currentQuery = m_listCurrentQueries.FirstOrDefault(x =>
                                x.Query.SourceApplication == transferStateQuery.SourceApplication
                                && x.Query.QueryContext == transferStateQuery.QueryContext
                                && x.Query.SpecificGroupsToQuery.SequenceEqual(transferStateQuery.SpecificGroupsToQuery)
                                && x.Query.IsDetailsQuery == transferStateQuery.IsDetailsQuery);

                        if (currentQuery != null)
                        {
                            m_listCurrentQueries.Remove(currentQuery);
                        }
                    }
                }
            });
        }

        /// <summary>
        /// Ends the state query.
        /// </summary>
        /// <param name="ar">The ar.</param>
        public DataSet EndStateQuery(IAsyncResult ar)
        {
            // Synchronous end of the async pattern. Results produced by BuildAndSendAnswers are
            // already completed, so anything else throws.
            var result = ar as AsyncResult<VideoTransferStateDataSet>;
            if (result == null)
            {
                throw new ArgumentException("Invalid argument, 'ar' is not a valid 'AsyncResult<VideoTransferStateDataSet>'", nameof(ar));
            }

            if (!result.IsCompleted)
            {
                throw new DataException("This asyncResult should already be completed: " + result);
            }

            return result.Result;
        }

        protected virtual void InvokeBackupPresenceNotification()
        {
            var invoker = BackupPresenceNotification;
            if (invoker != null)
            {
                // The flag is read when the event is raised, so it reflects the controllers
                // present at that moment.
                var e = new BackupPresenceNotificationEventArgs(IsBackupPresent);
                invoker(this, e);
            }
        }

        internal void ProcessArchiverConfigChange(OmnicastArchiverConfig newConfig)
        {
            m_workerthread.Push(
                () =>
                {
                    // The persistence object may be replaced by UpdateConfig, and the new instance
                    // is stored back into the shared context.
                    GlobalArchiveTransferContext.TransferStatusPersistence = GlobalArchiveTransferContext.TransferStatusPersistence.UpdateConfig(newConfig);
                    XmlAdvancedSettings.Deserialize(newConfig.AdvancedSettings).TryGetValue("CloseWithReadOnly", out bool closeWithReadOnly);
                    GlobalArchiveTransferContext.CloseWithReadOnly = closeWithReadOnly;

                    // Providers move sessions only when a previous non-empty id differs. This must
                    // happen before AgentId is overwritten, because the old session is opened with
                    // the old id.
                    if (GlobalArchiveTransferContext.AgentId != newConfig.AgentId && GlobalArchiveTransferContext.AgentId != Guid.Empty)
                    {
                        var oldHealthMonitoringSession = Lantedor.HealthMonitoring.HealthMonitoringSession.Open(GlobalArchiveTransferContext.AgentId);

                        //remove all status providers from the agent id
                        oldHealthMonitoringSession.Unregister(m_tricklingTransferGroupStatusProvider);
                        oldHealthMonitoringSession.Unregister(m_consolidationTransferGroupStatusProvider);
                        oldHealthMonitoringSession.Unregister(m_edgeTransferGroupStatusProvider);
                        oldHealthMonitoringSession.Unregister(m_backupTransferGroupStatusProvider);

                        var newHealthMonitoringSession = Lantedor.HealthMonitoring.HealthMonitoringSession.Open(newConfig.AgentId);

                        //register all status providers on the new agent id
                        newHealthMonitoringSession.Register(m_tricklingTransferGroupStatusProvider);
                        newHealthMonitoringSession.Register(m_consolidationTransferGroupStatusProvider);
                        newHealthMonitoringSession.Register(m_edgeTransferGroupStatusProvider);
                        newHealthMonitoringSession.Register(m_backupTransferGroupStatusProvider);
                    }

                    GlobalArchiveTransferContext.AgentId = newConfig.AgentId;
                    GlobalArchiveTransferContext.AgentRtspPort = newConfig.RtspPort;
                    GlobalArchiveTransferContext.RoleId = newConfig.RoleId;

                    // ProcessPrimaryAgentChange queues another work item, which updates
                    // IsPrimaryArchiver and enables or disables groups after this item finishes.
                    if (GlobalArchiveTransferContext.IsPrimaryArchiver != newConfig.IsPrimaryArchiver)
                    {
                        ProcessPrimaryAgentChange(newConfig.IsPrimaryArchiver);
                    }

                    UpdateEncoderToCameraMapping(newConfig.EdgeTransfer);
                    m_lastEdgeTransferConfig = newConfig.EdgeTransfer;

                    UpdateDiskGroup(newConfig);

                    // The comparison runs against the current connection before m_archiverConfig
                    // is replaced. ReconnectArchiverDb then reads the new credentials from
                    // m_archiverConfig, so that assignment must come first.
                    bool databaseChanged = !m_archiverDatabase.IsEquals(newConfig.DatabaseConfiguration.DatabaseInstance, newConfig.DatabaseConfiguration.DatabaseName, newConfig.DatabaseConfiguration.DatabaseUser, newConfig.DatabaseConfiguration.DatabasePassword);
                    m_archiverConfig = newConfig;
                    //if the config changed then we need to reset the databse connection otherwise we will not be able to use the getedgedata correctlyz
                    if (databaseChanged)
                    {
                        m_archiverDatabase.Disconnect();
                        ReconnectArchiverDb();
                    }
                });
        }

        internal void ProcessEdgeConfigChange(EdgeTransfer edgeTransfer)
        {
            m_workerthread.Push(() =>
                    {
                        UpdateEncoderToCameraMapping(edgeTransfer);

                        //check if there is active groups
                        var newEdgeGroups = new List<Guid>();
                        // New groups are computed only while queries are waiting. With no previous
                        // groups every key counts as new. For example, an old set {A,B} and a new
                        // set {B,C} give [C], and the update is sent.
                        if (edgeTransfer?.EdgeTransferGroups != null && m_listCurrentQueries.Any())
                        {
                            newEdgeGroups = m_lastEdgeTransferConfig?.EdgeTransferGroups == null
                                ? edgeTransfer.EdgeTransferGroups.Select(t => t.GroupKey).ToList()
                                : edgeTransfer.EdgeTransferGroups.Where(
                                                 t =>
                                                     m_lastEdgeTransferConfig.EdgeTransferGroups.All(
                                                         t2 =>
                                                         t2.GroupKey != t.GroupKey))
                                             .Select(t3 => t3.GroupKey)
                                             .ToList();
                        }

                        m_lastEdgeTransferConfig = edgeTransfer;

                        if (newEdgeGroups.Any())
                        {
                            Logger.Debug?.Trace("ProcessEdgeConfigChange: Sending TransferState update to {0} recipients", m_listCurrentQueries.Count);

                            // An empty controller list makes the forced answer contain only edge
                            // groups, built from the configuration stored just above.
                            BuildAndSendAnswers(m_listCurrentQueries, new List<ArchiveTransferGroupController>(), true);
                        }
                    });
        }

        internal void ProcessPrimaryAgentChange(bool isPrimaryAgent)
        {
            m_workerthread.Push(
                () =>
                {
                    GlobalArchiveTransferContext.IsPrimaryArchiver = isPrimaryAgent;
                    // Only EdgeTransfer and ArchiveConsolidation groups follow the primary flag.
                    // Other group types are left as they are.
                    if (isPrimaryAgent)
                    {
                        EnableAllTransferGroupOfType(TransferGroup.Type.EdgeTransfer);
                        EnableAllTransferGroupOfType(TransferGroup.Type.ArchiveConsolidation);
                    }
                    else
                    {
                        DisableAllTransferGroupOfType(TransferGroup.Type.EdgeTransfer);
                        DisableAllTransferGroupOfType(TransferGroup.Type.ArchiveConsolidation);
                    }
                });
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Set only by StartAsync and StopAsync. When it is false, newly added, imported or
        /// restored groups are registered but not started.
        /// </summary>
        public bool Running
        {
            get;
            private set;
        }

        public bool IsDatabaseOnline
        {
            get
            {
                return m_isDatabaseOnline;
            }
            set
            {
                m_isDatabaseOnline = value;
                // Going online reconnects persistence, deletes files flagged invalid, then
                // reconnects the archiver database. Going offline disconnects both. Every existing
                // controller then gets the new value; later controllers copy m_isDatabaseOnline
                // when created.
                if (m_isDatabaseOnline)
                {
                    GlobalArchiveTransferContext.TransferStatusPersistence.Reconnect();
                    CleanInvalidVideoFile();
                    ReconnectArchiverDb();
                }
                else
                {
                    GlobalArchiveTransferContext.TransferStatusPersistence.Disconnect();
                    //if we stop the role, the connection with the DB isn't available anymore so we have to kill the connection.
                    m_archiverDatabase.Disconnect();
                }

                GetAllControllersSafe().ForEach(x => x.IsDatabaseOnline = m_isDatabaseOnline);
            }
        }

        public bool IsBackupPresent
        {
            get
            {
                lock (m_controllers)
                {
                    // Counts only backup groups that have at least one stream, the same test
                    // OnTransferGroupAdded and OnTransferGroupRemoved use for notifications.
                    return m_controllers.Any(x => x.Value.ArchiveTransferType == TransferGroup.Type.BackupTransfer && x.Value.TransferGroupConfig.Streams.Any());
                }
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Notification of health message status (success or error).
        /// </summary>
        public event EventHandler<OmnicastArchiverHealthEventArgs> HealthMessage;
        /// <summary>
        /// Notification to clear all health statuses.
        /// </summary>
        public event EventHandler<OmnicastArchiverClearHealthEventArgs> ClearHealthMessagesContaining;
        /// <summary>
        /// Notification of health message status (success or error) for transfer for system health messages
        /// </summary>
        public event EventHandler<TransferStatusHealthEventArgs> TransferStatusHealthEvent;
        /// <summary>
        /// Event raised when a backup is present or not on the system
        /// </summary>
        public event EventHandler<BackupPresenceNotificationEventArgs> BackupPresenceNotification;
        /// <summary>
        /// Event raised when unique sources are imported
        /// </summary>
        public event EventHandler<UniqueSourcesImportedEventArgs> UniqueSourcesImported;
        /// <summary>
        /// Event raised when a camera has too many data transfer attempts.
        /// </summary>
        public event EventHandler<BlockCameraEventArgs> CameraBlocked;
        #endregion

        #region Command handling. Do not modify

        /// <summary>
        /// start an impot
        /// </summary>
        /// <param name="friendlyName">Friendly name of the import.</param>
        /// <param name="importGroupId">Group Id</param>
        /// <param name="listImports">List of files to import</param>
        /// <param name="collectionId">Collection Id</param>
        /// <param name="collectionName">CollectionName</param>
        /// <param name="requestingUser">The user that requested the import</param>
        /// <param name="deleteFileOnSuccess">Delete the file when the import is successfull</param>
        /// <param name="timeZoneIndex">timezone for the dates in the file to import.</param>
        /// <param name="assumeDatesAsLocal">don't adjust the date to the videos capture timezone</param>
        public void BeginImport(string friendlyName, Guid importGroupId, List<Import> listImports,
            Guid collectionId, string collectionName, Guid requestingUser, bool deleteFileOnSuccess, string timeZoneIndex, bool assumeDatesAsLocal)
        {
            m_workerthread.Push(() =>
                {
                    // An empty list only logs a warning. Processing continues with no streams.
                    if (!listImports.Any())
                    {
                        Logger.TraceWarning("Import {0} cannot be created because there is no file to import", importGroupId);
                    }

                    // Each file becomes one stream with fresh ids. Files with a g64x extension
                    // keep their structure, and others are rebuilt. An unknown timeZoneIndex makes
                    // FindSystemTimeZoneById throw inside the work item before any controller
                    // exists.
                    var streams = new List<TransferStreamConfig>(listImports.Select(x => new ImportStreamConfig
                    {
                        ImportStrategy = IsFileG64X(x.FilePath) ? ImportStrategy.MaintainStructure : ImportStrategy.Rebuild,
                        TransferId = Guid.NewGuid(),
                        StreamId = x.FilePath,
                        CollectionId = collectionId,
                        CameraId = importGroupId,
                        TransferGuid = Guid.NewGuid(),
                        Timezone = TimeZoneInfo.FindSystemTimeZoneById(timeZoneIndex),

                        // No group holder for standalone import, so no consolidation groups for now
                        Owners = new TransferGroup.StreamOwner[] { },
                        AssumeDatesAsLocal = assumeDatesAsLocal
                    }));

                    var controller = GetControllersSafe(importGroupId);

                    // A new id creates, registers and persists an import group, starting it when
                    // Running. An existing id only appends files.
                    if (controller == null)
                    {
                        var config = new ImportGroupConfig(friendlyName, importGroupId, streams, deleteFileOnSuccess, collectionName);
                        config.ProtectionEnd = DateTime.MinValue;
                        controller = new ImportArchiveTransferGroupController(config, m_diskManager, m_bucket);
                        controller.IsDatabaseOnline = m_isDatabaseOnline;
                        controller.RequestingUser = requestingUser;

                        lock (m_controllers)
                        {
                            m_controllers[importGroupId] = controller;
                            controller.TransferGroupDone += OnTransferGroupDone;
                            controller.TransferGroupStatusChanged += OnTransferGroupStatusChanged;
                            controller.TransferGroupHealthEvent += OnTransferGroupHealthEvent;
                            controller.TransferControllerHealthEvent += OnTransferControllerHealthEvent;
                            controller.UniqueSourcesImported += OnUniqueSourcesImported;
                            controller.CameraBlocked += OnCameraBlocked;
                            m_transferGroupConfigManager.UpdateImportConfig(config);
                        }

                        if (Running)
                        {
                            controller.Start();
                            controller.StartTransfer();
                        }
                    }
                    else
                    {
                        var importController = controller as ImportArchiveTransferGroupController;
                        if (importController == null)
                        {
                            Logger.TraceWarning("Import {0} already exists, but the controller is of the wrong type", importGroupId);
                        }
                        else
                        {
                            if (importController.AddNewFilesToImport(streams))
                            {
                                // An existing import is restarted only when running, idle, with no
                                // active transfer controllers and a last result other than
                                // NotEnoughSpace. The config is re-saved whenever files were
                                // added.
                                if (Running && controller.Status == TransferStateStatus.Idle && !controller.GetControllers().Any() && importController.LastTransferResult != TransferStateStatus.NotEnoughSpace)
                                {
                                    importController.CreateRemainingTransfers();
                                    importController.StartTransfer();
                                }

                                m_transferGroupConfigManager.UpdateImportConfig(importController.TransferGroupConfig as ImportGroupConfig);
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// start a restore
        /// </summary>
        /// <param name="friendlyName">Friendly name of the restore.</param>
        /// <param name="restoreGroupId">Backup name (contained in the .g64 file your restore)</param>
        /// <param name="listRestores">List of files to restore</param>
        /// <param name="spanProtection">The span for which you want to protect the video to</param>
        /// <param name="collectionId">collection id of the archives being restored</param>
        /// <param name="requestingUser">The user that requested the restore</param>
        public void BeginRestore(string friendlyName, Guid restoreGroupId, List<Restore> listRestores,
            TimeSpan spanProtection, Guid collectionId, Guid requestingUser)
        {
            m_workerthread.Push(() =>
                {
                    if (!listRestores.Any())
                    {
                        Logger.TraceWarning("Restore {0} cannot be created because there is no file to restore", restoreGroupId);
                    }

                    var config = new RestoreGroupConfig(friendlyName, restoreGroupId, new List<TransferStreamConfig>(listRestores.Select(x => new TransferStreamConfig
                    {
                        TransferId = Guid.NewGuid(),
                        StreamId = x.FilePath,
                        CollectionId = collectionId,
                        RetentionPeriod = x.RetentionPeriod
                    })), listRestores);

                    // An empty collection id is read from each backup file's EntityId. If the file
                    // cannot be opened, the id stays empty and a warning is logged.
                    foreach (var c in config.Streams)
                    {
                        if (c.CollectionId == Guid.Empty)
                        {
                            try
                            {
                                using (var g64File = ArchiveFile.OpenG64xArchive(c.StreamId))
                                {
                                    c.CollectionId = g64File.EntityId;
                                }
                            }
                            catch (Exception ex)
                            {
                                Logger.TraceWarning(ex, "While trying to get the collection guid of the backup set: " + c.StreamId);
                            }
                        }
                    }

                    DateTime protectionEnd;
                    // MinValue and MaxValue pass through unchanged, which also avoids the overflow
                    // that adding MaxValue to now would cause. For example, a span of 7 days gives
                    // UtcNow plus 7 days.
                    if (spanProtection == TimeSpan.MinValue)
                    {
                        protectionEnd = DateTime.MinValue;
                    }
                    else if (spanProtection == TimeSpan.MaxValue)
                    {
                        protectionEnd = DateTime.MaxValue;
                    }
                    else
                    {
                        protectionEnd = DateTime.UtcNow + spanProtection;
                    }

                    config.ProtectionEnd = protectionEnd;

                    var controller = GetControllersSafe(restoreGroupId);

                    // An existing restore id is rejected with a warning, and the new file list is
                    // discarded.
                    if (controller != null)
                    {
                        Logger.TraceWarning("Restore {0} cannot be created because it already exists", restoreGroupId);
                    }
                    else
                    {
                        controller = new ArchiveTransferGroupController(config, m_diskManager, m_bucket);
                        controller.IsDatabaseOnline = m_isDatabaseOnline;
                        controller.RequestingUser = requestingUser;

                        lock (m_controllers)
                        {
                            m_controllers[restoreGroupId] = controller;
                            controller.TransferGroupDone += OnTransferGroupDone;
                            controller.TransferGroupStatusChanged += OnTransferGroupStatusChanged;
                            controller.TransferGroupHealthEvent += OnTransferGroupHealthEvent;
                            controller.TransferControllerHealthEvent += OnTransferControllerHealthEvent;
                            controller.UniqueSourcesImported += OnUniqueSourcesImported;
                            controller.CameraBlocked += OnCameraBlocked;
                            m_transferGroupConfigManager.UpdateRestoreConfig(config);
                        }

                        if (Running)
                        {
                            controller.Start();
                            controller.StartTransfer();
                        }
                    }
                });
        }

        private bool IsFileG64X(string filePath)
        {
            // Everything from the last dot onward is searched, case-sensitively, for "g64x". For
            // example, "clip.g64x" is true, "clip.G64X" is false and "clip.g64xbak" is true.
            var extensionStart = filePath.LastIndexOf(".");
            if (extensionStart != -1 && filePath.Substring(extensionStart).Contains("g64x"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Cancel a transfer
        /// </summary>
        /// <param name="transferGroupId"></param>
        public void CancelTransfer(Guid transferGroupId)
        {
            m_workerthread.Push(() =>
            {
                var controller = GetControllersSafe(transferGroupId);

                if (controller == null)
                {
                    Logger.TraceInformation("The specified transfer group to cancel is unknown. Id={0}", transferGroupId);
                    return;
                }

                // A non-persistent config is removed from the cache before the cancel is
                // requested, whatever the cancellation outcome.
                if (!controller.TransferGroupConfig.IsPersistent)
                {
                    m_transferGroupConfigManager.RemoveFromCacheFolder(transferGroupId);
                }

                Logger.TraceInformation("CancelTransferGroup: " + controller.TransferGroupName + "(" + controller.TransferGroupId + ")");
                // Cancellation passes TransferResultCode.Success as its code, unlike StopAsync,
                // which uses ForceStopArchiveTransferManager.
                controller.CancelTransferAsync(TransferResultCode.Success);
            });
        }

        /// <summary>
        /// Runs on the caller's thread, for example inside the IsDatabaseOnline setter. If the
        /// database read fails, the list stays empty and nothing happens.
        /// </summary>
        public void CleanInvalidVideoFile()
        {
            var deletedFiles = new List<VideoFile>();
            var invalidVideoFilesFromDb = new List<VideoFile>();
            //Catch any exception in LINQ query execution
            try
            {
                invalidVideoFilesFromDb = GlobalArchiveTransferContext.TransferStatusPersistence.GetInvalidVideoFiles();
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Unable to get any video files from the database");
            }

            if (invalidVideoFilesFromDb.Any())
            {
                foreach (var invalidFile in invalidVideoFilesFromDb)
                {
                    // A file already missing from disk counts as deleted, so its database row is
                    // removed too. A file whose deletion throws keeps its row and is retried on
                    // the next call.
                    if (!File.Exists(invalidFile.Path))
                    {
                        Logger.TraceWarning("Unable to delete because file {0} is not found", invalidFile.Path);
                        deletedFiles.Add(invalidFile);
                        continue;
                    }

                    try
                    {
                        File.Delete(invalidFile.Path);
                        deletedFiles.Add(invalidFile);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceWarning(ex, "Unable to delete Invalid VideoFile {0}", invalidFile.Path);
                    }
                }

                try
                {
                    GlobalArchiveTransferContext.TransferStatusPersistence.DeleteVideoFiles(deletedFiles);
                }
                catch (Exception ex)
                {
                    Logger.TraceWarning(ex, "Unable to delete some or all of the following invalid video files from database: {0}", deletedFiles.Select(x => x.Path).StringJoin(", "));
                }
            }
        }

        public void UpdateRequestingUser(Guid transferGroupId, Guid requestingUser)
        {
            // Updated directly on the caller's thread without queuing. An unknown id is silently
            // ignored.
            ArchiveTransferGroupController transferGroupController = GetControllersSafe(transferGroupId);
            if (transferGroupController != null)
            {
                transferGroupController.RequestingUser = requestingUser;
            }
        }

        /// <summary>
        /// Start transfer on all enabled streams
        /// </summary>
        /// <param name="transferGroupId"></param>
        public void ForceStartTransfer(Guid transferGroupId)
        {
            m_workerthread.Push(() =>
            {
                var controller = GetControllersSafe(transferGroupId);

                // A missing group is only logged. StartTransfer runs on the worker thread with the
                // other controller operations.
                if (controller != null)
                {
                    Logger.TraceInformation("ForceStartTranfer group: " + controller.TransferGroupName + "(" + controller.TransferGroupId + ")");
                    controller.StartTransfer();
                }
                else
                {
                    Logger.TraceInformation("Could not force start transfergroup {0}, group not found", transferGroupId);
                }
            });
        }

        public void GrantEncryptedStream(Guid videoEncoderGuid, string grantingData)
        {
            m_workerthread.Push(() =>
            {
                // The XML is deserialized on the worker thread, and the outcome selects an
                // information or a warning log line. Malformed XML makes XmlSerializer throw
                // inside the work item.
                var serializer = new XmlSerializer(typeof(EncryptedStreamGranting));
                EncryptedStreamGranting encryptedStreamGranting;
                using (var reader = new StringReader(grantingData))
                {
                    encryptedStreamGranting = (EncryptedStreamGranting)serializer.Deserialize(reader);
                }

                if (encryptedStreamGranting != null)
                {
                    Logger.TraceInformation("Archiver transfer manager granting encrypted stream for {0}", videoEncoderGuid);
                }
                else
                {
                    Logger.TraceWarning("Could not deserialize string granting data to a valid EncryptedStreamGranting object for {0}", videoEncoderGuid);
                }
            });
        }

        /// <summary>
        /// Remove the specified transfer group.
        /// </summary>
        public void RemoveTransferGroup(Guid transferGroupId)
        {
            m_workerthread.Push(() =>
            {
                // The removal is queued so it is ordered with the other config-manager calls on
                // the worker thread.
                m_transferGroupConfigManager.Remove(transferGroupId);
            });
        }

        /// <summary>
        /// Start exporting
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public IEnumerator<IContinuation> StartAsync()
        {
            // A second call while running exits at once. Running becomes true before the disk
            // manager finishes starting.
            if (Running)
            {
                yield break;
            }

            Logger.TraceInformation("Calling ArchiverTransferManasger StartAsync()");

            Running = true;

            {
                AsyncContinuation cont = new AsyncContinuation();
                IAsyncResult ar = m_diskManager.BeginStart(cont.Callback, null);
                // The iterator yields until the disk manager's callback fires. EndStart then
                // completes the call before any controller starts.
                yield return cont;

                m_diskManager.EndStart(ar);
            }

            foreach (var transferGroupController in GetAllControllersSafe())
            {
                transferGroupController.Start();
            }

            // Cached temporary groups load only after Running is true. Any group added through
            // OnTransferGroupAdded is therefore started immediately.
            m_transferGroupConfigManager.LoadTemporaryTransferGroupFromCacheAsync();
        }

        /// <summary>
        /// Stop exporting
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public IEnumerator<IContinuation> StopAsync()
        {
            if (!Running)
            {
                yield break;
            }

            Logger.TraceInformation("Calling ArchiverTransferManasger StopAsync()");

            Running = false;
            // Setting IsDatabaseOnline false disconnects persistence and the archiver database and
            // marks every controller offline before the disk manager stops.
            IsDatabaseOnline = false;

            {
                AsyncContinuation cont = new AsyncContinuation();
                IAsyncResult ar = m_diskManager.BeginStop(cont.Callback, null);
                yield return cont;

                m_diskManager.EndStop(ar);
            }

            foreach (var transferGroupController in GetAllControllersSafe())
            {
                // Cancellation is requested with ForceStopArchiveTransferManager. The controllers
                // stay registered and can be started again by StartAsync.
                transferGroupController.CancelTransferAsync(TransferResultCode.ForceStopArchiveTransferManager);
            }
        }

        /// <summary>
        /// Update a transfer group.
        /// </summary>
        public void UpdateTransferGroup(TransferGroup transferGroup)
        {
            m_workerthread.Push(() =>
            {
                m_transferGroupConfigManager.UpdateFromConfig(transferGroup);
            });
        }

        /// <summary>
        /// Update some transfer groups, performs all needed operations required.
        /// </summary>
        /// <param name="transferGroups">The list of transfer groups to update</param>
        public void UpdateTransferGroups(IEnumerable<TransferGroup> transferGroups, bool allGroups = false)
        {
            m_workerthread.Push(() =>
            {
                // The input is materialized once, so a lazy sequence is not enumerated again by
                // the config manager.
                var transferGroupList = transferGroups as IList<TransferGroup> ?? transferGroups.ToList();

                m_transferGroupConfigManager.UpdateFromConfig(transferGroupList, m_controllers, allGroups);
                if (allGroups)
                {
                    // A full update calls DirectoryConnectionRecovered on every controller.
                    foreach (ArchiveTransferGroupController controller in GetAllControllersSafe())
                    {
                        controller.DirectoryConnectionRecovered();
                    }

                }

                if (ClearHealthMessagesContaining != null)
                {
                    var list = GetAllControllersSafe().ToList();
                    // For each type with no controller at all, its NotEnoughSpace and
                    // NoPathAvailable messages are cleared. The keys, such as EdgeTransfer
                    // followed by NotEnoughSpace, match those used by ClearErrors. The clear is
                    // raised once per controller in the list, so an empty list raises none.
                    if (list.All(c => c.ArchiveTransferType != TransferGroup.Type.EdgeTransfer))
                    {
                        foreach (ArchiveTransferGroupController c in list)
                        {
                            ClearHealthMessagesContaining(this, new OmnicastArchiverClearHealthEventArgs(TransferGroup.Type.EdgeTransfer + TransferResultCode.NotEnoughSpace.ToString()));
                            ClearHealthMessagesContaining(this, new OmnicastArchiverClearHealthEventArgs(TransferGroup.Type.EdgeTransfer + TransferResultCode.NoPathAvailable.ToString()));
                        }
                    }

                    if (list.All(c => c.ArchiveTransferType != TransferGroup.Type.ArchiveConsolidation))
                    {
                        foreach (ArchiveTransferGroupController c in list)
                        {
                            ClearHealthMessagesContaining(this, new OmnicastArchiverClearHealthEventArgs(TransferGroup.Type.ArchiveConsolidation + TransferResultCode.NotEnoughSpace.ToString()));
                            ClearHealthMessagesContaining(this, new OmnicastArchiverClearHealthEventArgs(TransferGroup.Type.ArchiveConsolidation + TransferResultCode.NoPathAvailable.ToString()));
                        }
                    }

                    if (list.All(c => c.ArchiveTransferType != TransferGroup.Type.BackupTransfer))
                    {
                        foreach (ArchiveTransferGroupController c in list)
                        {
                            ClearHealthMessagesContaining(this, new OmnicastArchiverClearHealthEventArgs(TransferGroup.Type.BackupTransfer + TransferResultCode.NotEnoughSpace.ToString()));
                            ClearHealthMessagesContaining(this, new OmnicastArchiverClearHealthEventArgs(TransferGroup.Type.BackupTransfer + TransferResultCode.NoPathAvailable.ToString()));
                        }
                    }

                    // Runs on every update with subscribers, even when presence did not change.
                    InvokeBackupPresenceNotification();
                }
            });
        }

        /// <summary>
        /// Updates disk group
        /// </summary>
        public void UpdateDiskGroup(OmnicastArchiverConfig newConfig)
        {
            // Rebuilds the whole disk configuration and sends it as a control message, instead of
            // changing the running manager in place.
            m_diskManager.ReceiveControlMessage(new SetDiskManagerConfigurationMessage(BuildDiskManagerConfig(newConfig)));
        }

        /// <summary>
        /// Imports a new video file.
        /// </summary>
        /// <param name="encoderGuid">The associated encoder.</param>
        /// <param name="filePath">The file to import.</param>
        /// <param name="isDeleteFileOnSuccess">If file should be delted upon sucess.</param>
        /// <param name="collectionName">The associated collection.</param>
        public void ImportVideoFile(Guid encoderGuid, string filePath, bool isDeleteFileOnSuccess, string collectionName, string timeZoneIndex, bool assumeDatesAsLocal)
        {
            var groupName = string.Format("Import_{0}", collectionName);
            var import = new Import(filePath);
            var importList = new List<Import> { import };
            // The encoder guid serves as both the import group id and the collection id. Repeated
            // imports for one encoder therefore go into the same group through BeginImport's
            // add-files branch.
            BeginImport(groupName, encoderGuid, importList, encoderGuid, collectionName, Guid.Empty, isDeleteFileOnSuccess, timeZoneIndex, assumeDatesAsLocal);
        }
        #endregion

        #region Private helper methods

        /// <summary>
        /// Make sure database is connected
        /// </summary>
        public bool ReconnectArchiverDb()
        {
            // A disconnected instance is disposed and replaced with one built from
            // m_archiverConfig's agent id and credentials. Callers skip database work when this
            // returns false.
            if (!m_archiverDatabase.IsConnected)
            {
                m_archiverDatabase.Dispose();
                m_archiverDatabase = new ArchiverDatabase(m_archiverConfig.AgentId);
                m_archiverDatabase.Connect(m_archiverConfig.DatabaseConfiguration.DatabaseInstance, m_archiverConfig.DatabaseConfiguration.DatabaseName, m_archiverConfig.DatabaseConfiguration.DatabaseUser, m_archiverConfig.DatabaseConfiguration.DatabasePassword);
            }

            return m_archiverDatabase.IsConnected;
        }

        private DiskManagerConfiguration BuildDiskManagerConfig(OmnicastArchiverConfig archiverConfig)
        {
            List<DiskGroupManagerConfiguration> driveGroupConfigs = new List<DiskGroupManagerConfiguration>();
            ;
            foreach (var dg in archiverConfig.DiskGroups)
            {
                var driveGroup = new XmlDriveGroup()
                {
                    Id = dg.Guid,
                    Name = dg.Name,
                };

                foreach (var associatedCamera in dg.AssociatedCameras)
                {
                    driveGroup.AssociatedCameras.Add(
                        new XmlEncoderDiskInfo(associatedCamera.EncoderId, associatedCamera.RetentionEnabled, associatedCamera.Retention, false));
                }

                // Each disk path gets the sanitized role name appended unless it already ends with
                // it. For example, D:\Archives becomes D:\Archives plus that name as a subfolder.
                var sanitizedRoleName = archiverConfig.RoleName.SanitizeAll("", false);

                foreach (var disk in dg.Disks)
                {
                    var path = disk.Path;
                    if (!path.EndsWith(sanitizedRoleName))
                    {
                        path = Path.Combine(disk.Path, sanitizedRoleName);
                    }

                    driveGroup.Drives.Add(new XmlDrive()
                    {
                        DestinationDirectoryName = path,
                        Enabled = disk.Enabled,
                        Local = disk.Local,
                        FilePath = disk.DiskName,
                        MinDriveSpace = disk.MinDiskSpace
                    });
                }

                // The deletion thresholds are multiplied by 1024*1024. For example, 500 becomes
                // 524,288,000. Archive groups have periodic cleanup turned off.
                driveGroupConfigs.Add(new DiskGroupManagerConfiguration(driveGroup,
                    archiverConfig.DeleteOldestFiles,
                    archiverConfig.ProtectedVideoThreshold, 0,
                    ArchiverAgentConfiguration.Default.DeletionThreshold * 1024L * 1024L,
                    ArchiverAgentConfiguration.Default.DeletionThreshold * 1024L * 1024L,
                    ArchiverAgentConfiguration.Default.DeletionThresholdMinimum * 1024L * 1024L,
                    false, (int)archiverConfig.DefaultRetentionPeriod)
                {
                    Usage = DiskGroupUsages.ArchiveStorage,
                    EnablePeriodicCleanupTasks = false,
                });
            }

            #region Configuring backup disk group

            // A backup group is added only for a non-blank, rooted path with no invalid path
            // characters; otherwise no backup group exists.
            if (string.IsNullOrWhiteSpace(archiverConfig.BackupFolderPath) == false && archiverConfig.BackupFolderPath.IndexOfAny(Path.GetInvalidPathChars()) == -1 && Path.IsPathRooted(archiverConfig.BackupFolderPath))
            {
                Uri URLTest;
                // IsStatic is true for an absolute path that is not UNC. For example, C:\Backup
                // gives true and \\server\share gives false.
                bool IsStatic = Uri.TryCreate(archiverConfig.BackupFolderPath, UriKind.Absolute, out URLTest) && URLTest.IsUnc == false;

                // The drive gets BackupDiskMinimumFreeSpace divided by 1,048,576, while the group
                // configuration below gets the same setting multiplied by 1,048,576.
                var backupDisk = new XmlDrive(archiverConfig.BackupFolderPath, "", (uint)(ArchiverAgentConfiguration.Default.BackupDiskMinimumFreeSpace / (1024L * 1024L)), IsStatic, true);

                var driveGroup = new XmlDriveGroup(
                    DiskGroupManagerConfiguration.BackupDiskGroupId,
                    "~~Backup~~",
                    new List<XmlDrive>(1) { backupDisk },
                    null);

                // The backup group takes its delete-on-full, cleanup and retention values from the
                // backup settings, and periodic cleanup is turned on.
                driveGroupConfigs.Add(new DiskGroupManagerConfiguration(driveGroup,
                    archiverConfig.DeleteOldBackupFilesOnDiskFull,
                    archiverConfig.ProtectedVideoThreshold, 0,
                    ArchiverAgentConfiguration.Default.BackupFileDeletionThreshold * 1024L * 1024L,
                    ArchiverAgentConfiguration.Default.BackupFileDeletionThreshold * 1024L * 1024L,
                    ArchiverAgentConfiguration.Default.BackupDiskMinimumFreeSpace * 1024L * 1024L,
                    archiverConfig.EnableAutomaticBackupCleanup, archiverConfig.BackupRetentionPeriod)
                {
                    Usage = DiskGroupUsages.BackupStorage,
                    EnablePeriodicCleanupTasks = true,
                });
            }
            #endregion

            var diskManagerConfig = new DiskManagerConfiguration(driveGroupConfigs);
            // The default disk group is set only when one is configured.
            if (archiverConfig.DefaultDiskGroup != null)
            {
                diskManagerConfig.DefaultDiskGroup = archiverConfig.DefaultDiskGroup.Guid;
            }

            return diskManagerConfig;
        }

        private ArchiveTransferGroupController CreateTransferGroupController(ITransferGroupConfig transferGroupConfig)
        {
            ArchiveTransferGroupController controller;
            // Import configs get the import subclass, which OnTransferGroupDone and BeginImport
            // rely on. Every other type uses the base controller.
            if (transferGroupConfig.ArchiveTransferType == TransferGroup.Type.ImportTransfer)
            {
                controller = new ImportArchiveTransferGroupController(transferGroupConfig, m_diskManager, m_bucket);
            }
            else
            {
                controller = new ArchiveTransferGroupController(transferGroupConfig, m_diskManager, m_bucket);
            }

            controller.IsDatabaseOnline = m_isDatabaseOnline;

            lock (m_controllers)
            {
                // An existing entry under the same id is overwritten. Subscribing inside the lock
                // means readers never see a controller without its handlers.
                m_controllers[transferGroupConfig.Id] = controller;
                controller.TransferGroupDone += OnTransferGroupDone;
                controller.TransferGroupStatusChanged += OnTransferGroupStatusChanged;
                controller.TransferGroupHealthEvent += OnTransferGroupHealthEvent;
                controller.TransferControllerHealthEvent += OnTransferControllerHealthEvent;
                controller.UniqueSourcesImported += OnUniqueSourcesImported;
                controller.CameraBlocked += OnCameraBlocked;
            }

            return controller;
        }

        private IEnumerable<ArchiveTransferGroupController> GetAllControllersByTypeSafe(TransferGroup.Type transferType)
        {
            IEnumerable<ArchiveTransferGroupController> controllers;
            lock (m_controllers)
            {
                // ToList copies the matches while the lock is held, so callers can loop and call
                // into controllers without holding it.
                controllers = m_controllers.Values.Where(x => x.ArchiveTransferType == transferType).ToList();
            }
            return controllers;
        }

        private void EnableAllTransferGroupOfType(TransferGroup.Type transferType)
        {
            foreach (var controller in GetAllControllersByTypeSafe(transferType))
            {
                Logger.TraceInformation("Enabling {0} {1} on primary agent {2}", transferType.ToString(), controller.TransferGroupId, GlobalArchiveTransferContext.AgentId);
                controller.EnableTransfer();
            }
        }

        private void DisableAllTransferGroupOfType(TransferGroup.Type transferType)
        {
            foreach (var controller in GetAllControllersByTypeSafe(transferType))
            {
                Logger.TraceInformation("Disabling {0} {1} on none primary agent {2}", transferType.ToString(), controller.TransferGroupId, GlobalArchiveTransferContext.AgentId);
                controller.DisableTransfer();
            }
        }

        private IEnumerable<ArchiveTransferGroupController> GetAllControllersSafe()
        {
            IEnumerable<ArchiveTransferGroupController> controllers;
            lock (m_controllers)
            {
                // A snapshot copy that callers may iterate while other threads add or remove
                // controllers.
                controllers = m_controllers.Values.ToList();
            }
            return controllers;
        }

        private ArchiveTransferGroupController GetControllersSafe(Guid transferControllerId)
        {
            lock (m_controllers)
            {
                m_controllers.TryGetValue(transferControllerId, out ArchiveTransferGroupController controller);
                return controller;
            }
        }

        private void StopAndDisposeControllerAsync(ArchiveTransferGroupController controller)
        {
            // Persisted transfer data is deleted for every type except ArchiveConsolidation.
            if (controller.ArchiveTransferType != TransferGroup.Type.ArchiveConsolidation)
            {
                GlobalArchiveTransferContext.TransferStatusPersistence.DeleteTransferGroupData(controller.TransferGroupId);
            }

            // Handlers are detached before Stop, so events raised while the controller stops are
            // not handled by this manager.
            controller.TransferGroupDone -= OnTransferGroupDone;
            controller.TransferGroupStatusChanged -= OnTransferGroupStatusChanged;
            controller.TransferGroupHealthEvent -= OnTransferGroupHealthEvent;
            controller.TransferControllerHealthEvent -= OnTransferControllerHealthEvent;
            controller.UniqueSourcesImported -= OnUniqueSourcesImported;
            controller.CameraBlocked -= OnCameraBlocked;
            controller.Stop();
            controller.Dispose();
        }

        private void LogWriteFileHealthStatus(TransferGroup.Type transferGroupType)
        {
            // Only backup, edge and consolidation types have disk-full and no-path messages. Other
            // types do nothing.
            switch (transferGroupType)
            {
                case TransferGroup.Type.BackupTransfer:
                    UpdateHealthMessageDiskFull(TransferGroup.Type.BackupTransfer);
                    UpdateHealthMessageNoPathAvailable(TransferGroup.Type.BackupTransfer);
                    break;
                case TransferGroup.Type.EdgeTransfer:
                    UpdateHealthMessageDiskFull(TransferGroup.Type.EdgeTransfer);
                    UpdateHealthMessageNoPathAvailable(TransferGroup.Type.EdgeTransfer);
                    break;
                case TransferGroup.Type.ArchiveConsolidation:
                    UpdateHealthMessageDiskFull(TransferGroup.Type.ArchiveConsolidation);
                    UpdateHealthMessageNoPathAvailable(TransferGroup.Type.ArchiveConsolidation);
                    break;
            }
        }

        private void UpdateHealthMessageDiskFull(TransferGroup.Type type)
        {
            try
            {
                var controllers = m_controllers.Values.Where(c => c.ArchiveTransferType == type);
                string deleteOldestFileMessage = string.Empty;
                var controllersWithDeleteOldestEnabled = new List<Guid>();
                var transferGroupWithSpaceIssues = new HashSet<Guid>();

                // Edge and consolidation transfers write to archive storage, and backup transfers
                // write to backup storage.
                DiskGroupUsages groupControllerUsage = (type == TransferGroup.Type.EdgeTransfer || type == TransferGroup.Type.ArchiveConsolidation) ? DiskGroupUsages.ArchiveStorage : DiskGroupUsages.BackupStorage;

                foreach (var controller in controllers)
                {
                    var t = controller
                        .GetControllers()
                        .Where(c => c.ErrorCode == TransferResultCode.NotEnoughSpace);

                    foreach (var controllersWithSpaceIssue in t)
                    {
                        // The drive group is found in order: a group holding this camera with the
                        // matching usage, then the default disk group with that usage, then any
                        // group with that usage.
                        var groupId = m_diskManager.Configuration.DriveGroups.FirstOrDefault(g => g.AssociatedCameras.Any(camera => camera.EncoderId.Equals(controllersWithSpaceIssue.Id)) && g.Usage == groupControllerUsage);
                        if (groupId == null)
                        {
                            groupId = m_diskManager.Configuration.DriveGroups.FirstOrDefault(g => g.Id == XmlDriveGroup.DefaultDiskGroupId && g.Usage == groupControllerUsage);
                        }
                        if (groupId == null)
                        {
                            groupId = m_diskManager.Configuration.DriveGroups.FirstOrDefault(g => g.Usage == groupControllerUsage);
                        }

                        if (groupId == null)
                        {
                            Logger.TraceWarning("Could not get a valid drive group");
                        }
                        else if (groupId.DeleteOldFilesOnDiskFull)
                        {
                            // Records the transfer controller's id when its drive group deletes
                            // old files when full. The group id with space issues is recorded
                            // either way.
                            controllersWithDeleteOldestEnabled.Add(controllersWithSpaceIssue.Id);
                        }

                        transferGroupWithSpaceIssues.Add(controller.TransferGroupId);
                    }
                }

                if (controllersWithDeleteOldestEnabled.Any())
                {
                    deleteOldestFileMessage = string.Format(TLanguage.GetString((int)Strings.HealthMessageDeleteOldestEnabled), string.Join(", ", controllersWithDeleteOldestEnabled)) + Environment.NewLine;
                }

                if (transferGroupWithSpaceIssues.Any())
                {
                    // The event key joins the type and code names. For example, EdgeTransfer with
                    // NotEnoughSpace gives "EdgeTransferNotEnoughSpace", which ClearErrors later
                    // uses to clear it.
                    string healthEvent = string.Format("Archive transfer NotEnoughSpace {0}", type + TransferResultCode.NotEnoughSpace.ToString());
                    if (type == TransferGroup.Type.EdgeTransfer)
                    {
                        deleteOldestFileMessage += string.Format(TLanguage.GetString((int)Strings.HealthMessageEncoderNotEnoughSpace), string.Join(",", transferGroupWithSpaceIssues));
                        var errorToReportTianfiyDone = TLanguage.GetString((int)Strings.HealthMessageEdgeDeviceFailedNotEnoughSpace);
                        HealthMessage(this, new OmnicastArchiverHealthEventArgs(healthEvent, errorToReportTianfiyDone, deleteOldestFileMessage, HealthMessageType.Error));
                    }
                    else if (type == TransferGroup.Type.ArchiveConsolidation)
                    {
                        deleteOldestFileMessage += string.Format(TLanguage.GetString((int)Strings.HealthMessageArchiveConsolidationNotEnoughSpace), string.Join(",", transferGroupWithSpaceIssues));
                        var errorToReportTianfiyDone = TLanguage.GetString((int)Strings.HealthMessageArchiveConsolidationDeviceFailedNotEnoughSpace);
                        HealthMessage(this, new OmnicastArchiverHealthEventArgs(healthEvent, errorToReportTianfiyDone, deleteOldestFileMessage, HealthMessageType.Error));
                    }
                    else if (type == TransferGroup.Type.BackupTransfer)
                    {
                        deleteOldestFileMessage += string.Format(TLanguage.GetString((int)Strings.HealthMessageBackupNotEnoughSpace), string.Join(",", transferGroupWithSpaceIssues));
                        var errorToReportTianfiyDone = TLanguage.GetString((int)Strings.HealthMessageBackupFailedNotEnoughSpace);
                        HealthMessage(this, new OmnicastArchiverHealthEventArgs(healthEvent, errorToReportTianfiyDone, deleteOldestFileMessage, HealthMessageType.Error));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Exception caught while logging archive transfer write file health status.");
            }
        }

        private void UpdateHealthMessageNoPathAvailable(TransferGroup.Type type)
        {
            var transferGroupControllers =
                m_controllers.Values.Where(c => c.ArchiveTransferType == type).ToList();

            var transferGuids = new List<Guid>();

            if (type == TransferGroup.Type.BackupTransfer)
            {
                // FirstOrDefault gives null when no backup disk group is configured, and the null
                // check after it handles that case.
                var backupGroup = m_diskManager.Managers.FirstOrDefault(m => m.Id.Equals(DiskGroupManagerConfiguration.BackupDiskGroupId));

                if (backupGroup != null && !backupGroup.IsGroupAvailable && backupGroup.UnavailableReason.HasFlag(Lantedor.VideoSurveillance.Archiving.DiskManagement.UnavailableReason.PathUnavailable))
                {
                    transferGroupControllers.ForEach(c => transferGuids.Add(c.TransferGroupId));
                }
            }
            else
            {
                // Outside backup, a group counts when any of its transfer controllers reports
                // NoPathAvailable.
                transferGuids.AddRange(transferGroupControllers.Where(groupController => groupController.GetControllers().Any(c => c.ErrorCode == TransferResultCode.NoPathAvailable)).Select(groupController => groupController.TransferGroupId));
            }

            if (transferGuids.Any())
            {
                string errorToReport;
                string errorToReportTianfiyDone;
                // The key text differs from the disk-full key, so the two messages are raised and
                // cleared separately.
                string healthEvent = string.Format("Archive transfer NoPathAvailable  {0}", type + TransferResultCode.NoPathAvailable.ToString());

                if (type == TransferGroup.Type.EdgeTransfer)
                {
                    errorToReport = string.Format(TLanguage.GetString((int)Strings.HealthMessageEncoderNoPathAvailable), string.Join(",", transferGuids));
                    errorToReportTianfiyDone = string.Format(TLanguage.GetString((int)Strings.HealthMessageEdgeDeviceFailedNoPathAvailable));
                    HealthMessage(this, new OmnicastArchiverHealthEventArgs(healthEvent, errorToReportTianfiyDone, errorToReport, HealthMessageType.Error));
                }
                else if (type == TransferGroup.Type.ArchiveConsolidation)
                {
                    errorToReport = string.Format(TLanguage.GetString((int)Strings.HealthMessageArchiveConsolidationNoPathAvailable), string.Join(",", transferGuids));
                    errorToReportTianfiyDone = string.Format(TLanguage.GetString((int)Strings.HealthMessageArchiveConsolidationDeviceFailedNoPathAvailable));
                    HealthMessage(this, new OmnicastArchiverHealthEventArgs(healthEvent, errorToReportTianfiyDone, errorToReport, HealthMessageType.Error));
                }
                else if (type == TransferGroup.Type.BackupTransfer)
                {
                    errorToReport = string.Format(TLanguage.GetString((int)Strings.HealthMessageBackupNoPathAvailable), string.Join(",", transferGuids));
                    errorToReportTianfiyDone = string.Format(TLanguage.GetString((int)Strings.HealthMessageBackupDeviceFailedNoPathAvailable));
                    HealthMessage(this, new OmnicastArchiverHealthEventArgs(healthEvent, errorToReportTianfiyDone, errorToReport, HealthMessageType.Error));
                }
            }
        }

        private void CheckHealthMessagesStatus()
        {
            // Evaluates all three types with storage health messages.
            CheckHealthMessagesStatus(TransferGroup.Type.BackupTransfer);
            CheckHealthMessagesStatus(TransferGroup.Type.EdgeTransfer);
            CheckHealthMessagesStatus(TransferGroup.Type.ArchiveConsolidation);
        }

        private void CheckHealthMessagesStatus(TransferGroup.Type transferGroupType)
        {
            switch (transferGroupType)
            {
                case TransferGroup.Type.BackupTransfer:
                    // The clear comes first and the re-log second. A message is cleared only when
                    // no controller of the type still has the code, then re-raised for those that
                    // do.
                    ClearErrors(TransferGroup.Type.BackupTransfer, TransferResultCode.NotEnoughSpace);
                    ClearErrors(TransferGroup.Type.BackupTransfer, TransferResultCode.NoPathAvailable);
                    LogWriteFileHealthStatus(TransferGroup.Type.BackupTransfer);
                    break;
                case TransferGroup.Type.EdgeTransfer:
                    ClearErrors(TransferGroup.Type.EdgeTransfer, TransferResultCode.NotEnoughSpace);
                    ClearErrors(TransferGroup.Type.EdgeTransfer, TransferResultCode.NoPathAvailable);
                    LogWriteFileHealthStatus(TransferGroup.Type.EdgeTransfer);
                    break;
                case TransferGroup.Type.ArchiveConsolidation:
                    ClearErrors(TransferGroup.Type.ArchiveConsolidation, TransferResultCode.NotEnoughSpace);
                    ClearErrors(TransferGroup.Type.ArchiveConsolidation, TransferResultCode.NoPathAvailable);
                    LogWriteFileHealthStatus(TransferGroup.Type.ArchiveConsolidation);
                    break;
            }
        }

        private void ClearErrors(TransferGroup.Type type, TransferResultCode code)
        {
            try
            {
                // Clearing needs a subscriber and no remaining error. The key format matches the
                // one built in UpdateHealthMessageDiskFull and UpdateHealthMessageNoPathAvailable.
                if (ClearHealthMessagesContaining != null && !HasErrors(type, code))
                {
                    ClearHealthMessagesContaining(this, new OmnicastArchiverClearHealthEventArgs(type + code.ToString()));
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "Exception caught while checking health message status");
            }
        }

        private bool HasErrors(TransferGroup.Type type, TransferResultCode code)
        {
            var hasErrors = false;

            // Stops at the first group of the type with a transfer controller carrying the code.
            foreach (var controller in m_controllers.Values.Where(c => c.ArchiveTransferType == type))
            {
                if (controller.GetControllers().Any(c => c.ErrorCode == code))
                {
                    hasErrors = true;
                    break;
                }
            }

            return hasErrors;
        }

        void UpdateEncoderToCameraMapping(EdgeTransfer edgeTransfer)
        {
            // The map is cleared first, so removed encoders disappear. A null configuration leaves
            // it empty. Empty encoder ids are skipped, and a repeated encoder keeps its last
            // camera.
            m_edgeEncoderToCameraMapping.Clear();
            if (edgeTransfer == null)
            {
                return;
            }

            foreach (IEdgeTransferEncoder encoder in edgeTransfer.EdgeTransferEncoders)
            {
                if (encoder.Encoder != Guid.Empty)
                {
                    m_edgeEncoderToCameraMapping[encoder.Encoder] = ((EdgeTransferEncoder)encoder).Camera;
                }
            }
        }

        /// <summary>
        /// Define all detail string values the archiver agent returns in the EdgeTransferStatus.Details
        /// </summary>
        public enum EdgeTransferDetail
        {
            /// <summary>
            /// Member names are matched case-insensitively against EdgeTransferStatus.Details by
            /// EdgeTransferDetailToErrorCode, so renaming a member changes which detail strings are
            /// recognized.
            /// </summary>
            NONE,
            RETRY,
            INTERRUPTED,
            FORCESTOP,
            BUILDING,
            RECV_FAILURE,
            NOVIDEO,
            NOSEQUENCE,
            INCOMPLETE_LASTSEQ,
            SEQRECV_FAILURE,
            ERROR_WRITING_TO_DISK,
            ERROR_WRITING_TO_DB,
            UNKNOWN_ARCHIVE_FILE_ERROR,
            DEVICE_UNAVAILABLE,
            MAX_PLAYBACK_CONNECTIONS
        }

        private TransferResultCode EdgeTransferDetailToErrorCode(string errorDetail)
        {
            var errorCode = TransferResultCode.Success;

            EdgeTransferDetail edgeTransferDetail;
            // Unparsable or null details map to Success. For example, "novideo" gives
            // ArchiveNotFound and "RETRY" gives Success.
            if (Enum.TryParse(errorDetail, true, out edgeTransferDetail))
            {
                switch (edgeTransferDetail)
                {
                    case EdgeTransferDetail.NONE:
                    case EdgeTransferDetail.RETRY:
                    case EdgeTransferDetail.BUILDING:
                        errorCode = TransferResultCode.Success;
                        break;
                    case EdgeTransferDetail.INTERRUPTED:
                        errorCode = TransferResultCode.SourceTemporarilyUnavailable;
                        break;
                    case EdgeTransferDetail.FORCESTOP:
                        errorCode = TransferResultCode.ForceStop;
                        break;
                    case EdgeTransferDetail.RECV_FAILURE:
                    case EdgeTransferDetail.SEQRECV_FAILURE:
                        errorCode = TransferResultCode.ReceiveArchiveFailure;
                        break;
                    case EdgeTransferDetail.NOVIDEO:
                    case EdgeTransferDetail.NOSEQUENCE:
                        errorCode = TransferResultCode.ArchiveNotFound;
                        break;
                    case EdgeTransferDetail.INCOMPLETE_LASTSEQ:
                        errorCode = TransferResultCode.ReceiveArchiveFailure;
                        break;
                    case EdgeTransferDetail.ERROR_WRITING_TO_DISK:
                        errorCode = TransferResultCode.InsufficientStreamCapacity;
                        break;
                    case EdgeTransferDetail.ERROR_WRITING_TO_DB:
                        errorCode = TransferResultCode.DatabaseAccessError;
                        break;
                    case EdgeTransferDetail.UNKNOWN_ARCHIVE_FILE_ERROR:
                        errorCode = TransferResultCode.UnknownError;
                        break;
                    case EdgeTransferDetail.DEVICE_UNAVAILABLE:
                        errorCode = TransferResultCode.DirectoryUnreachable;
                        break;
                    case EdgeTransferDetail.MAX_PLAYBACK_CONNECTIONS:
                        errorCode = TransferResultCode.ServerBusy;
                        break;
                }
            }

            return errorCode;
        }

        /// <summary>
        /// Maps encoder id to camera id. It is rebuilt with each edge configuration and checked
        /// before an encoder is reported.
        /// </summary>
        private readonly Dictionary<Guid, Guid> m_edgeEncoderToCameraMapping = new Dictionary<Guid, Guid>(FairGuidComparer.Default);
        /// <summary>
        /// The last time a health event was sent for each encoder. It is seeded in
        /// BuildAndSendAnswers before LogCameraEdgeTricklingHealthEvent indexes it.
        /// </summary>
        private readonly Dictionary<Guid, DateTime> m_lastEncoderHealthStatusUpdate = new Dictionary<Guid, DateTime>(FairGuidComparer.Default);
        /// <summary>
        /// The last time a health event was sent for each edge group. It is pruned when a group
        /// stops producing sources.
        /// </summary>
        private readonly Dictionary<Guid, DateTime> m_lastEdgeGroupHealthStatusUpdate = new Dictionary<Guid, DateTime>(FairGuidComparer.Default);
        private readonly List<ActiveStateQuery> m_listCurrentQueries = new List<ActiveStateQuery>();
        private readonly object m_lockTimer = new object(); // Protects m_listCurrentQueries and m_timerQuery.
        private readonly Timer m_timerQuery = new Timer();
        /// <summary>
        /// It starts as an empty configuration and is replaced whenever archiver or edge settings
        /// change.
        /// </summary>
        private EdgeTransfer m_lastEdgeTransferConfig = new EdgeTransfer();
        /// <summary>
        /// Starting at MinValue makes the first check count every ended edge row as a recent
        /// change.
        /// </summary>
        private DateTime m_lastActiveEdgeTransferCheck = DateTime.MinValue;

        private const int ActiveStateUpdateInterval = 3000; //Each 3 seconds when active
        private const int IdleStateUpdateInterval = 10000; //Each 10 seconds when not active

        private readonly Dictionary<Guid, ArchiveTransferGroupController> m_controllers;
        private readonly DiskManager m_diskManager;
        private readonly TransferGroupConfigManager m_transferGroupConfigManager;
        private readonly IArchiverAgentWorkerThread m_workerthread;
        private readonly LeakyBucket m_bucket;

        private Lantedor.HealthMonitoring.Providers.IArchiveBackupStatusProvider m_backupTransferGroupStatusProvider;
        private Lantedor.HealthMonitoring.Providers.ITricklingStatusProvider m_edgeTransferGroupStatusProvider;
        private Lantedor.HealthMonitoring.Providers.ITricklingStatusProvider m_tricklingTransferGroupStatusProvider;
        private Lantedor.HealthMonitoring.Providers.IArchiveConsolidationStatusProvider m_consolidationTransferGroupStatusProvider;

        /// <summary>
        /// False until IsDatabaseOnline is set. Controllers created before that start offline.
        /// </summary>
        private bool m_isDatabaseOnline;

        /// <summary>
        /// Replaced by ReconnectArchiverDb whenever the connection is found closed.
        /// </summary>
        private ArchiverDatabase m_archiverDatabase;

        /// <summary>
        /// Holds the agent id and database credentials that ReconnectArchiverDb uses.
        /// </summary>
        private OmnicastArchiverConfig m_archiverConfig;
        #endregion

    }
}
