/*
 * Tracks archive transfer and restore activity for an administrator session and drives the related
 * dialogs, notifications and server actions. After Initialize hooks the proxy, a logon prefetches
 * transfer group and archiver ids, subscribes to entity and report events and starts a
 * long-running state query against every running archiver role. Query rows are merged into
 * per-group caches on the thread that receives them, then handed to the captured dispatcher, where
 * they update background notifications and raise the state events. Entity changes and query
 * completions restart the queries, at most one start per ten seconds, while the public methods
 * send start, stop and restore actions inside event transactions.
 */
namespace Lantedor.VideoSurveillance.Module.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Sentinel.Common.Config.Define;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.DataSet.EntityQuery;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.AsyncResults;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.EventArgs;
    using Lantedor.Synergis.Common.Interfaces.Services;
    using Lantedor.Synergis.Routables.Actions;
    using Lantedor.Synergis.Routables.Events;
    using Lantedor.Synergis.Windows.Data.Application;
    using Lantedor.VideoSurveillance.BusinessObjects;
    using Lantedor.VideoSurveillance.Common.Enumerations;
    using Lantedor.VideoSurveillance.DataModel.DataSet;
    using Lantedor.VideoSurveillance.DataModel.EventQuery;
    using Lantedor.VideoSurveillance.Interfaces.Services;
    using Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer;
    using Lantedor.VideoSurveillance.Module.Wizards.RestoreArchives;
    using Lantedor.Windows.Controls;
    using Lantedor.Windows.Controls.Wizards;
    using Lantedor.Workspace;
    using Lantedor.Workspace.Interfaces;
    using Lantedor.Workspace.Options;
    using Lantedor.Workspace.Services;
    using DatastoreProxyPrefetchExtensions = Lantedor.Directory.Proxy.Helpers.PrefetchHelper;

    /// <summary>
    /// Class to manage archive transfer services.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Config)]
    public class ArchiveTransferService : IArchiveTransferService
    {
        #region Private Class

        /// <summary>
        /// Class NotificationData.
        /// Implements the <see cref="System.IEquatable{NotificationData}" />.
        /// </summary>
        /// <seealso cref="System.IEquatable{NotificationData}" />
        private sealed class NotificationData : IEquatable<NotificationData>
        {
            #region Properties

            /// <summary>
            /// Gets a value indicating whether this instance is active.
            /// </summary>
            /// <value><c>true</c> if this instance is active; otherwise, <c>false</c>.</value>
            public bool IsActive
            {
                get
                {
                    // True as soon as any stored per-source state is Transferring or Waiting. With
                    // no states, or with every state in a final status, it is false, and
                    // ProccessTransferGroupStates then treats the notification as completed.
                    foreach (TransferState state in TransferStates)
                    {
                        if (state.Status == (int)TransferStateStatus.Transferring
                            || state.Status == (int)TransferStateStatus.Waiting)
                        {
                            return true;
                        }
                    }

                    return false;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this instance is completed.
            /// </summary>
            /// <value><c>true</c> if this instance is completed; otherwise, <c>false</c>.</value>
            public bool IsCompleted { get; set; }

            /// <summary>
            /// Gets the notification token.
            /// </summary>
            /// <value>The notification token.</value>
            public Guid NotificationToken { get; private set; }

            /// <summary>
            /// Gets the transfer group identifier.
            /// </summary>
            /// <value>The transfer group identifier.</value>
            public Guid TransferGroupId { get; private set; }

            /// <summary>
            /// Gets the transfer states.
            /// </summary>
            /// <value>The transfer states.</value>
            public List<TransferState> TransferStates { get; private set; }

            #endregion

            #region Construction

            /// <summary>
            /// Initializes a new instance of the <see cref="NotificationData"/> class.
            /// </summary>
            /// <param name="transferGroupId">The transfer group identifier.</param>
            /// <param name="notificationToken">The notification token.</param>
            public NotificationData(Guid transferGroupId, Guid notificationToken)
            {
                // The list holds at most one state per ArchiveSourceId, because
                // UpdateTransferState replaces an entry from the same source instead of adding a
                // second one.
                TransferStates = new List<TransferState>();

                // The group id is the key used by Equals and TryGetNotificationData. The token is
                // the handle returned by the notification service and is passed to every later
                // progress, end or clear call.
                TransferGroupId = transferGroupId;
                NotificationToken = notificationToken;
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Updates the state of the transfer.
            /// </summary>
            /// <param name="state">The state.</param>
            public void UpdateTransferState(TransferState state)
            {
                // Replaces the state from the same archive source at its original position, so
                // list order follows first arrival; a source not seen before is appended. Example:
                // with states from sources A and B stored, a new state for B replaces the second
                // entry and the order stays A, B.
                foreach (TransferState dataState in TransferStates)
                {
                    if (dataState.ArchiveSourceId.Equals(state.ArchiveSourceId)) // Update the transfer state.
                    {
                        // The method returns right after RemoveAt and Insert, so the foreach never
                        // advances over the modified list.
                        int index = TransferStates.IndexOf(dataState);
                        TransferStates.RemoveAt(index);
                        TransferStates.Insert(index, state);
                        return;
                    }
                }

                TransferStates.Add(state); // Add the new transfer state.
            }

            /// <summary>
            /// Determines whether the specified other instance has the same transfer group.
            /// </summary>
            /// <param name="other">The other.</param>
            /// <returns><c>true</c> if identical</returns>
            public bool Equals(NotificationData other)
            {
                // Only the transfer group id takes part in equality, so two notifications for the
                // same group with different tokens compare equal.
                if (other == null)
                {
                    return false;
                }

                return TransferGroupId == other.TransferGroupId;
            }

            /// <summary>
            /// Removes the transfer state.
            /// </summary>
            /// <param name="state">The state.</param>
            /// <returns><c>true</c> if the state was removed.</returns>
            public bool RemoveTransferState(TransferState state)
            {
                // Removes only the first state matching the source id and returns at once, before
                // the enumeration can see the changed list; false means no state for that source
                // was stored.
                foreach (TransferState dataState in TransferStates)
                {
                    if (dataState.ArchiveSourceId.Equals(state.ArchiveSourceId)) // Found the transfer state.
                    {
                        TransferStates.Remove(dataState);
                        return true;
                    }
                }

                return false;
            }

            #endregion
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        private IInstanceLogger Logger { get; set; }

        /// <summary>
        /// Gets the proxy.
        /// </summary>
        /// <value>The proxy.</value>
        private IDatastoreProxy Proxy { get; set; }

        /// <summary>
        /// The workspace.
        /// </summary>
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace Workspace { get; set; }

        #endregion

        #region Private Contants

        /// <summary>
        /// Passed as the timeout argument each time BeginReportQuery starts the groups or the
        /// details state query.
        /// </summary>
        private const int m_queryTimeout = 60000;

        #endregion

        #region Private Fields

        /// <summary>
        /// Filled at logon by PrefetchEntities and kept current by the entity added, invalidated
        /// and removed handlers; UpdateTransferGroupsStateQuery builds the groups query from these
        /// ids.
        /// </summary>
        private readonly HashSet<Guid> m_archiverIds = new HashSet<Guid>(); // List of archiver agent ids.
        /// <summary>
        /// Filled as the first result from each role arrives for the current groups query;
        /// StartMonitoringTransferGroups moves its sets into m_oldQueryResultSources whenever a new
        /// query begins.
        /// </summary>
        private readonly Dictionary<Guid, HashSet<Guid>> m_currentQueryResultSources = new Dictionary<Guid, HashSet<Guid>>(); // Dictionary of current query result sources given their query ids.
        /// <summary>
        /// Each list holds one state per archive source, created on first sight and then updated in
        /// place, so state objects already passed out in events keep receiving later values.
        /// </summary>
        private readonly Dictionary<Guid, List<TransferGroupState>> m_currentTransferGroupStates = new Dictionary<Guid, List<TransferGroupState>>(); // Dictionary of transfer group states given their transfer group ids.
        /// <summary>
        /// Item states are matched on archive source, camera and transfer guid together, so one
        /// group can hold many items.
        /// </summary>
        private readonly Dictionary<Guid, List<TransferItemState>> m_currentTransferItemStates = new Dictionary<Guid, List<TransferItemState>>(); // Dictionary of transfer item states given their transfer group ids.
        /// <summary>
        /// Entries are added when a notification is created and removed when the service reports
        /// the token as removed or when the user logs off.
        /// </summary>
        private readonly List<NotificationData> m_notifications = new List<NotificationData>(); // List of Notifications shown for active transfers.
        /// <summary>
        /// Holds each role's groups from the previous groups query; every group reported again is
        /// struck out, and what is left is raised through TransferGroupsRemoved.
        /// </summary>
        private readonly Dictionary<Guid, HashSet<Guid>> m_oldQueryResultSources = new Dictionary<Guid, HashSet<Guid>>(); // Dictionary of old query result sources given their query ids.
        /// <summary>
        /// Used as TotalDuration for both state queries; OnProxyReportQueryCompleted restarts a
        /// query when it completes, so monitoring runs in consecutive rounds of this length.
        /// </summary>
        private readonly TimeSpan m_queryMaxDuration = TimeSpan.FromMinutes(2); // Max duration of time monitoring transfer ongoing.
        /// <summary>
        /// A completed query is restarted at once only if it began more than this long ago;
        /// otherwise a timer waits out the remainder.
        /// </summary>
        private readonly TimeSpan m_queryMinimumInterval = TimeSpan.FromSeconds(10); // Minimum interval between restart query.
        /// <summary>
        /// Used to recognize transfer group entities in removal events and to find the groups an
        /// archiver owns when it stops.
        /// </summary>
        private readonly HashSet<Guid> m_transferGroupIds = new HashSet<Guid>(); // List of all transfer group ids in the system.

        /// <summary>
        /// QueryEntities holds only the needed running owner roles of
        /// m_currentMonitoredTransferGroupId; both query objects are reused and rebuilt before
        /// every start.
        /// </summary>
        private readonly VideoTransferStateQuery m_transferDetailsStateQuery; // This query returns all the transfer details of a given transfer group.
        private readonly VideoTransferStateQuery m_transferGroupsStateQuery; // This query returns all the queried transfer group states.

        /// <summary>
        /// Holds the pending backup query so its cookie can be matched on completion; null means no
        /// query is pending or the pending one was cancelled.
        /// </summary>
        private ReportQueryAsyncResult m_backupQueryAsyncResult; // Backup Query Async Result;
        /// <summary>
        /// Guid.Empty means no details query has been started for a group;
        /// ProccessTransferGroupStates checks for it before starting details monitoring for a
        /// restore.
        /// </summary>
        private Guid m_currentMonitoredTransferGroupId; // Current transfer group id in monitoring.
        /// <summary>
        /// Captured from the thread that calls Initialize; query results, stopped-archiver updates
        /// and warning boxes run on it through CheckAccess and BeginInvoke.
        /// </summary>
        private Dispatcher m_dispatcher;
        /// <summary>
        /// Guards the entity manager subscription so repeated logons on the same proxy do not
        /// attach the handlers twice; the report manager flag below does the same for report
        /// events.
        /// </summary>
        private bool m_isEntityManagerSubscribed;
        /// <summary>
        /// Set even when no details query could start, so entity events can restart the query once
        /// an owner role comes online.
        /// </summary>
        private bool m_isMonitoringTransferDetails;
        private bool m_isMonitoringTransferGroups;
        /// <summary>
        /// Also copied into the groups query's OnlyActiveTransfers flag each time
        /// UpdateTransferGroupsStateQuery rebuilds it.
        /// </summary>
        private bool m_isOnlyMonitoringLocalActiveTransfers; // Boolean value true if monitoring local user active transfers.
        private bool m_isReportManagerSubscribed;
        private ManualTransferDlg m_manualTransferDlg;
        /// <summary>
        /// Taken from the workspace services in Initialize; when it is null no collection change
        /// handler is attached.
        /// </summary>
        private IBackgroundProcessNotificationService m_notificationService;
        /// <summary>
        /// Started with the rest of the minimum interval when a details query completes too early,
        /// and stopped before every new start.
        /// </summary>
        private DispatcherTimer m_transferDetailsStateQueryTimer = new DispatcherTimer(DispatcherPriority.Background); // Timer to delay the Transfer details state query.
        /// <summary>
        /// -1 means no details query is running; otherwise it is the message id matched against
        /// report results and completions.
        /// </summary>
        private int m_transferDetailsStateQueryId; // Transfer details state query id.
        /// <summary>
        /// UTC start time of the last details query, compared with m_queryMinimumInterval when that
        /// query completes.
        /// </summary>
        private DateTime m_transferDetailsStateQueryTime;
        /// <summary>
        /// At most one details dialog exists at a time; OnTransferGroupDetailsDlgClosed disposes it
        /// and sets this field back to null.
        /// </summary>
        private TransferGroupDetailsDlg m_transferGroupDetailsDlg;
        private DispatcherTimer m_transferGroupsStateQueryTimer = new DispatcherTimer(DispatcherPriority.Background); // Timer to delay the Transfer groups state query.
        /// <summary>
        /// -1 means no groups query is running; otherwise results and completions carrying this
        /// message id belong to the groups query.
        /// </summary>
        private int m_transferGroupsStateQueryId; // Transfer groups state query id.
        /// <summary>
        /// UTC start time of the last groups query, compared with m_queryMinimumInterval when that
        /// query completes.
        /// </summary>
        private DateTime m_transferGroupsStateQueryTime;

        #endregion

        #region Public Delegates / Events

        /// <summary>
        /// Event triggered when backup results are received.
        /// </summary>
        public event BackupResultsEventHandler BackupResultsReceived;

        /// <summary>
        /// Event triggered when the transfer details state changes.
        /// </summary>
        public event TransferStateEventHandler TransferDetailsStateChanged;

        /// <summary>
        /// Event triggered when the transfer groups state is removed.
        /// </summary>
        public event TransferRemovedEventHandler TransferGroupsRemoved;

        /// <summary>
        /// Event triggered when the transfer groups state changes.
        /// </summary>
        public event TransferStateEventHandler TransferGroupsStateChanged;

        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="ArchiveTransferService" /> class.
        /// </summary>
        public ArchiveTransferService()
        {
            // Both query ids start at -1 so no report message can be taken for one of these
            // queries before a query has begun.
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_transferGroupsStateQueryId = -1;
            m_transferDetailsStateQueryId = -1;
            // The groups query is built with false and the details query with true; both get the
            // same total duration.
            m_transferGroupsStateQuery = new VideoTransferStateQuery(false) { TotalDuration = m_queryMaxDuration };
            m_transferDetailsStateQuery = new VideoTransferStateQuery(true) { TotalDuration = m_queryMaxDuration };

            // Both timers run at background priority on the creating thread's dispatcher, and each
            // tick stops its timer and restarts the matching query.
            m_transferDetailsStateQueryTimer.Tick += OnTransferDetailsStateQueryTimerTicked;
            m_transferGroupsStateQueryTimer.Tick += OnTransferGroupsStateQueryTimerTicked;
        }

        #endregion

        #region IDisposable

        /// <summary>
        /// Dispose unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Every unsubscribe checks for a proxy or its subscription flag first, so Dispose also
            // works when Initialize or logon never ran.
            UnsubscribeProxy();
            UnsubscribeReportManager();
            UnsubscribeEntityManager();
            UnsubscribeNotificationService();

            Logger.Dispose();

            // The timers keep their own state; only the tick handlers are detached here.
            m_transferDetailsStateQueryTimer.Tick -= OnTransferDetailsStateQueryTimerTicked;
            m_transferGroupsStateQueryTimer.Tick -= OnTransferGroupsStateQueryTimerTicked;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Called when the backup query is completed.
        /// </summary>
        /// <param name="asyncResult">The result of the asynchronous query.</param>
        private void OnBackupQueryCompleted(IAsyncResult asyncResult)
        {
            // Completions that are not for the pending query are ignored: a cancelled query has
            // nulled the field, and an older query carries a different cookie.
            var result = asyncResult as ReportQueryAsyncResult;

            if (m_backupQueryAsyncResult == null || result == null || result.Cookie != m_backupQueryAsyncResult.Cookie)
            {
                return;
            }

            // Cleared before ending the query so a second callback with the same cookie fails the
            // check above.
            m_backupQueryAsyncResult = null;

            result = Proxy.ReportManager.EndReportQuery(asyncResult);

            // Each received result may carry a VideoBackupDataSet; results of other types are
            // skipped.
            var eventArgs = result.Results;

            ITimeZoneService timeZoneService = Workspace.Services.Get<ITimeZoneService>();

            var archiveInfos = new List<ArchiveInfo>();

            foreach (ReportQueryResultReceivedEventArgs e in eventArgs)
            {
                var backupDataSet = e.Result as VideoBackupDataSet;
                if (backupDataSet != null)
                {
                    foreach (var table in backupDataSet.Tables)
                    {
                        foreach (VideoBackupDataSet.VideoBackupDataSetRow row in ((VideoBackupDataSet.VideoBackupDataSetDataTable)table).Rows)
                        {
                            // Rows are grouped into one ArchiveInfo per camera; the first row of a
                            // camera fixes its collection, archive source, agent and time zone,
                            // and every row adds one file.
                            ArchiveInfo info = null;

                            foreach (var archiveInfo in archiveInfos)
                            {
                                if (archiveInfo.SourceId == row.CameraGuid)
                                {
                                    info = archiveInfo;
                                }
                            }

                            if (info == null)
                            {
                                TimeZoneInfo timeZone = null;

                                try
                                {
                                    // The row's time zone id may be unknown on this machine; the
                                    // exception is only logged and timeZone stays null.
                                    timeZone = TimeZoneInfo.FindSystemTimeZoneById(row.TimeZone);
                                }
                                catch (Exception ex)
                                {
                                    // Nothing. Use SourceTimeZone if the deserialization fails.
                                    Logger.TraceDebug(ex, "Error while deserializing the TimeZoneInfo from the VideoBackupDataSetRow");
                                }

                                if (timeZoneService != null)
                                {
                                    // With a time zone service, the row's zone is kept only when
                                    // device time zones are enabled and the id resolved; otherwise
                                    // the service's zone applies. Without the service the resolved
                                    // zone, or null, is used as is.
                                    timeZone = timeZoneService.UseDeviceTimezones && timeZone != null ? timeZone : timeZoneService.TimeZone;
                                }

                                info = new ArchiveInfo(row.CameraGuid, row.CollectionName, row.ArchiveSourceGuid, row.ArchiverAgentGuid, timeZone);
                                archiveInfos.Add(info);
                            }

                            // Example: two rows for camera C with files from 10:00 to 11:00 and
                            // from 11:00 to 12:00 give one ArchiveInfo for C holding both files.
                            info.AddArchiveFileInfo(row.Path, row.StartTime, row.EndTime);
                        }
                    }
                }
            }

            // Notify changes
            if (BackupResultsReceived != null)
            {
                // The infos are in the order cameras were first met and are sent with the
                // completion result of the query.
                BackupResultsReceived(this, new BackupResultsEventArgs(archiveInfos, result.CompletionResult));
            }
        }

        /// <summary>
        /// Called when the details of a notification are requested.
        /// </summary>
        /// <param name="notificationToken">The notification token.</param>
        private void OnDetailRequested(Guid notificationToken)
        {
            // Iterates over a copy so changes to m_notifications while the details dialog is shown
            // cannot break the loop.
            var notifications = m_notifications.ToList();
            foreach (var notification in notifications)
            {
                if (notification.NotificationToken == notificationToken)
                {
                    ShowTransferGroupDetailsDlg(notification.TransferGroupId);
                }
            }
        }

        /// <summary>
        /// Called when the notification service state changes.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event.</param>
        private void OnNotificationServiceCollectionChanged(object sender, CollectionChangedEventArgs e)
        {
            // Removing the entry here means the next active state for that group finds no
            // NotificationData, and a fresh notification is created for it.
            if (e.RemovedItems != null)
            {
                foreach (Guid removedNotification in e.RemovedItems)
                {
                    var notifications = new List<NotificationData>(m_notifications); // Make a safe copy
                    foreach (var notification in notifications)
                    {
                        if (notification.NotificationToken == removedNotification)
                        {
                            m_notifications.Remove(notification);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a entity is added.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="EntityAddedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEntityAdded(object sender, EntityAddedEventArgs e)
        {
            // Restart decisions are gathered across all updates, and each query is restarted at
            // most once after the loop.
            bool isUpdatingTransferGroups = false;
            bool isUpdatingTransferDetails = false;

            foreach (EventInsertData update in e.Updates)
            {
                // New transfer group is added
                if (update.EntityType == EntityType.TransferGroup && !m_transferGroupIds.Contains(update.EntityGuid))
                {
                    m_transferGroupIds.Add(update.EntityGuid);
                    if (m_isMonitoringTransferGroups)
                    {
                        isUpdatingTransferGroups = true;
                    }
                }
                else if (update.EntityType == EntityType.Role && AddRoleIfArchiver(update.EntityGuid))
                {
                    // A role already among the query entities is already queried, so it needs no
                    // restart.
                    if (m_isMonitoringTransferGroups && !m_transferGroupsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                    {
                        isUpdatingTransferGroups = true;
                    }

                    // The details query is restarted only if the new archiver owns the group shown
                    // in the details view and is not queried yet.
                    if (m_isMonitoringTransferDetails && GetTransferGroupOwnersRoles(m_currentMonitoredTransferGroupId).Contains(update.EntityGuid)
                        && !m_transferDetailsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                    {
                        isUpdatingTransferDetails = true;
                    }
                }
            }

            if (isUpdatingTransferGroups)
            {
                // Restarts with the current mode, so an active-only groups query stays
                // active-only.
                StartMonitoringTransferGroups(m_isOnlyMonitoringLocalActiveTransfers);
            }

            if (isUpdatingTransferDetails)
            {
                StartMonitoringTransferDetails(m_currentMonitoredTransferGroupId);
            }
        }

        /// <summary>
        /// Called when a entity is invalidated.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="EntityInvalidatedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEntityInvalidated(object sender, EntityInvalidatedEventArgs e)
        {
            bool isUpdatingTransferGroups = false;
            bool isUpdatingTransferDetails = false;

            foreach (EventUpdateData update in e.Updates)
            {
                // Verify if the server state changed
                if (update.ValidFlag.HasFlag(ValidFlags.Running) && m_archiverIds.Contains(update.EntityGuid))
                {
                    // A null entity skips this update entirely, without reaching the name branch
                    // below.
                    IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(update.EntityGuid);
                    if (entity == null) // Check the entity is not null, this might happen if GetEntity throws ObjectNotFoundException.
                    {
                        continue;
                    }
                    else if (entity.Running)
                    {
                        // An archiver that came online is added to a query only if it is not
                        // already one of its entities.
                        if (m_isMonitoringTransferGroups && !m_transferGroupsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                        {
                            isUpdatingTransferGroups = true;
                        }

                        if (m_isMonitoringTransferDetails && GetTransferGroupOwnersRoles(m_currentMonitoredTransferGroupId).Contains(update.EntityGuid)
                            && !m_transferDetailsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                        {
                            isUpdatingTransferDetails = true;
                        }
                    }
                    else
                    {
                        // An archiver that went offline causes a restart only if it is still one
                        // of the query's entities, and its active cached states are marked failed
                        // below.
                        if (m_isMonitoringTransferGroups && m_transferGroupsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                        {
                            isUpdatingTransferGroups = true;
                        }

                        if (m_isMonitoringTransferDetails && m_transferDetailsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                        {
                            isUpdatingTransferDetails = true;
                        }

                        UpdateStoppedArchiverTransferGroupStates(update.EntityGuid);
                    }

                    // Once the groups restart is decided, the loop stops early unless details
                    // monitoring is on and its restart is still undecided, in which case the scan
                    // goes on.
                    if (isUpdatingTransferGroups)
                    {
                        if (isUpdatingTransferDetails)
                        {
                            break;
                        }

                        if (m_isMonitoringTransferDetails)
                        {
                            continue;
                        }

                        break;
                    }

                    // A running-state update for a known archiver is not tested against the name
                    // branch below.
                    continue;
                }

                // Update roles only
                if (update.ValidFlag.HasFlag(ValidFlags.Name) && update.EntityType == EntityType.Role && IsArchiverRole(update.EntityGuid))
                {
                    if (!m_archiverIds.Contains(update.EntityGuid))
                    {
                        m_archiverIds.Add(update.EntityGuid);
                        if (m_isMonitoringTransferGroups && !m_transferGroupsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                        {
                            isUpdatingTransferGroups = true;
                        }

                        if (m_isMonitoringTransferDetails && GetTransferGroupOwnersRoles(m_currentMonitoredTransferGroupId).Contains(update.EntityGuid)
                            && !m_transferDetailsStateQuery.QueryEntities.ContainsKey(update.EntityGuid))
                        {
                            isUpdatingTransferDetails = true;
                        }
                    }
                    else
                    {
                        UpdateInvalidatedArchiverTransferGroupStates(update.EntityGuid);
                    }
                }
            }

            // The queries are rebuilt from the updated archiver ids and running states when they
            // restart.
            if (isUpdatingTransferGroups)
            {
                StartMonitoringTransferGroups(m_isOnlyMonitoringLocalActiveTransfers);
            }

            if (isUpdatingTransferDetails)
            {
                StartMonitoringTransferDetails(m_currentMonitoredTransferGroupId);
            }
        }

        /// <summary>
        /// Called when a entity is removed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="EntityRemovedEventArgs" /> instance containing the event data.</param>
        private void OnProxyEntityRemoved(object sender, EntityRemovedEventArgs e)
        {
            bool isUpdatingTransferGroups = false;
            bool isUpdatingTransferDetails = false;

            foreach (EventInsertData eventData in e.Updates)
            {
                // Remove the transfer group entity
                if (m_transferGroupIds.Contains(eventData.EntityGuid))
                {
                    m_transferGroupIds.Remove(eventData.EntityGuid);

                    //Remove entity data
                    m_currentTransferGroupStates.Remove(eventData.EntityGuid);
                    m_currentTransferItemStates.Remove(eventData.EntityGuid);

                    NotificationData notificationData;
                    // Only the notification shown for this group, if any, is cleared in the
                    // service.
                    if (TryGetNotificationData(eventData.EntityGuid, out notificationData))
                    {
                        m_notificationService.ClearProcess(notificationData.NotificationToken);
                    }

                    // Details monitoring stops before the dialog closes; when the dialog's Closed
                    // event then runs StopMonitoringTransferDetails again, there is no query left
                    // to cancel.
                    if (m_transferGroupDetailsDlg != null && m_currentMonitoredTransferGroupId == eventData.EntityGuid)
                    {
                        StopMonitoringTransferDetails();
                        m_transferGroupDetailsDlg.Close();
                        System.Action action = () =>
                        {
                            // The warning box is shown on the dispatcher thread, directly when
                            // already on it and queued otherwise.
                            EmoMessageBox.Show(TLanguage.GetString(268435667), string.Empty, TLanguage.GetString(19), EmoMessageBoxImage.Warning);
                        };

                        if (m_dispatcher.CheckAccess())
                        {
                            action();
                        }
                        else
                        {
                            m_dispatcher.BeginInvoke(action);
                        }
                    }
                }
                else if (m_archiverIds.Contains(eventData.EntityGuid))
                {
                    // The restart flags are computed while the archiver is still a query entity,
                    // before its id is removed below.
                    if (m_isMonitoringTransferGroups && m_transferGroupsStateQuery.QueryEntities.ContainsKey(eventData.EntityGuid))
                    {
                        isUpdatingTransferGroups = true;
                    }

                    if (m_isMonitoringTransferDetails && m_transferDetailsStateQuery.QueryEntities.ContainsKey(eventData.EntityGuid))
                    {
                        isUpdatingTransferDetails = true;
                    }

                    // Remove the archiver entity if it is deleted
                    m_archiverIds.Remove(eventData.EntityGuid);
                    // Active cached states that this archiver reported are marked failed, as for
                    // an archiver that stopped running.
                    UpdateStoppedArchiverTransferGroupStates(eventData.EntityGuid);
                }
            }

            if (isUpdatingTransferGroups)
            {
                StartMonitoringTransferGroups(m_isOnlyMonitoringLocalActiveTransfers);
            }

            if (isUpdatingTransferDetails)
            {
                StartMonitoringTransferDetails(m_currentMonitoredTransferGroupId);
            }
        }

        /// <summary>
        /// Called when the proxy is logged on.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="LoggedOnEventArgs" /> instance containing the event data.</param>
        private void OnProxyLoggedOn(object sender, LoggedOnEventArgs e)
        {
            // Non-administrators get no prefetch, no event subscriptions and no monitoring, so the
            // service stays idle for them.
            if (!Proxy.IsAdministrator)
            {
                return;
            }

            // Ids are prefetched before subscribing and before the first query, which is built
            // from m_archiverIds.
            PrefetchEntities();

            SubscribeReportManager();
            SubscribeEntityManager();
            // The first groups query after logon watches active transfers only.
            StartMonitoringTransferGroups(true);
        }

        /// <summary>
        /// Called when the proxy is logged off.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="LoggingOffEventArgs" /> instance containing the event data.</param>
        private void OnProxyLoggingOff(object sender, LoggingOffEventArgs e)
        {
            // Passing true cancels the groups query; passing false would start a new one instead.
            StopMonitoringTransferGroups(true);
            StopMonitoringTransferDetails();
            // Every cache is emptied; the report and entity subscriptions stay in place, and their
            // flags keep the next logon from subscribing twice.
            m_transferGroupIds.Clear();
            m_archiverIds.Clear();
            m_notifications.Clear();
            m_currentTransferGroupStates.Clear();
            m_currentTransferItemStates.Clear();

            m_currentQueryResultSources.Clear();
            m_oldQueryResultSources.Clear();
        }

        /// <summary>
        /// Called when a query is completed.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="ReportQueryCompletedEventArgs" /> instance containing the event data.</param>
        private void OnProxyReportQueryCompleted(object sender, ReportQueryCompletedEventArgs e)
        {
            // Completion of either query restarts it; a message id matching neither query is
            // ignored.
            if (m_transferGroupsStateQueryId == e.MessageId)
            {
                // Example: a query that completes 4 seconds after it began sets the timer to 6
                // seconds; one that ran 12 seconds restarts at once.
                var timeSinceLastQuery = DateTime.UtcNow - m_transferGroupsStateQueryTime;
                if (timeSinceLastQuery > m_queryMinimumInterval)
                {
                    StartMonitoringTransferGroups(m_isOnlyMonitoringLocalActiveTransfers);
                }
                else
                {
                    // Restart query after MinimumInterval
                    m_transferGroupsStateQueryTimer.Interval = m_queryMinimumInterval - timeSinceLastQuery;
                    m_transferGroupsStateQueryTimer.Start();
                }
            }
            else if (m_transferDetailsStateQueryId == e.MessageId)
            {
                // Same throttle as for the groups query, applied to the details query of the
                // monitored group.
                var timeSinceLastQuery = DateTime.UtcNow - m_transferDetailsStateQueryTime;
                if (timeSinceLastQuery > m_queryMinimumInterval)
                {
                    StartMonitoringTransferDetails(m_currentMonitoredTransferGroupId);
                }
                else
                {
                    // Restart query after MinimumInterval
                    m_transferDetailsStateQueryTimer.Interval = m_queryMinimumInterval - timeSinceLastQuery;
                    m_transferDetailsStateQueryTimer.Start();
                }
            }
        }

        /// <summary>
        /// Called when a result is received.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The <see cref="ReportQueryResultReceivedEventArgs" /> instance containing the event data.</param>
        private void OnProxyReportQueryResultReceived(object sender, ReportQueryResultReceivedEventArgs e)
        {
            // Results of cancelled or earlier queries carry other message ids and are dropped
            // here.
            if (m_transferGroupsStateQueryId == e.MessageId || m_transferDetailsStateQueryId == e.MessageId)
            {
                var result = e.Result as VideoTransferStateDataSet;
                if (result != null)
                {
                    ProcessQueryResults(result, e);
                }
            }
        }

        /// <summary>
        /// Transfer details state query timer ticked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnTransferDetailsStateQueryTimerTicked(object sender, EventArgs e)
        {
            // The timer is stopped first so each scheduled restart fires only once.
            m_transferDetailsStateQueryTimer.Stop();
            StartMonitoringTransferDetails(m_currentMonitoredTransferGroupId);
        }

        /// <summary>
        /// Called when the transfer group details dlg closes.
        /// </summary>
        /// <param name="sender">The event sender.</param>
        /// <param name="e">The event.</param>
        private void OnTransferGroupDetailsDlgClosed(object sender, EventArgs e)
        {
            // Stops the details query, detaches this handler and disposes the dialog, leaving the
            // field null for the next ShowTransferGroupDetailsDlg.
            StopMonitoringTransferDetails();
            m_transferGroupDetailsDlg.Closed -= OnTransferGroupDetailsDlgClosed;
            m_transferGroupDetailsDlg.Dispose();
            m_transferGroupDetailsDlg = null;
        }

        /// <summary>
        /// Transfer groups state query timer ticked.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnTransferGroupsStateQueryTimerTicked(object sender, EventArgs e)
        {
            m_transferGroupsStateQueryTimer.Stop();
            StartMonitoringTransferGroups(m_isOnlyMonitoringLocalActiveTransfers);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Cancels the backup query.
        /// </summary>
        public void CancelBackupQuery()
        {
            // Cancels on the server and nulls the field, so a late OnBackupQueryCompleted call
            // fails its null check and is ignored.
            if (m_backupQueryAsyncResult != null)
            {
                Proxy.ReportManager.CancelQuery(m_backupQueryAsyncResult.Cookie);
                m_backupQueryAsyncResult = null;
            }
        }

        /// <summary>
        /// Starts a background query to get all the backups.
        /// </summary>
        /// <param name="includedEntities">The included entities.</param>
        /// <param name="excludedEntities">The excluded entities.</param>
        /// <param name="restoreType">The restore type.</param>
        /// <param name="customAgentId">The custom agent ID.</param>
        /// <param name="customPath">The custom path.</param>
        /// <param name="startTime">The start time.</param>
        /// <param name="endTime">The end time.</param>
        public void GetBackups(IList<Guid> includedEntities, IList<Guid> excludedEntities, RestoreType restoreType, Guid customAgentId, string customPath, DateTime startTime, DateTime endTime)
        {
            // Defaults to the local time zone without device synchronization when no time zone
            // service is registered.
            bool syncFromDevice = false;
            TimeZoneInfo timeZoneInfo = TimeZoneInfo.Local;

            ITimeZoneService timeZoneService = Workspace.Services.Get<ITimeZoneService>();
            if (timeZoneService != null)
            {
                timeZoneInfo = timeZoneService.TimeZone;
                syncFromDevice = timeZoneService.UseDeviceTimezones;
            }

            var query = new VideoBackupQuery(syncFromDevice);
            query.SourceTimeZone = timeZoneInfo;

            // Auto expands the included and excluded entities and queries every running archiver;
            // Manual queries each included entity that is a running role; Custom needs exactly one
            // included entity and also sets the destination agent.
            switch (restoreType)
            {
                case RestoreType.Auto:
                    {
                        query.ContainsOnlyArchiverEntities = false;

                        foreach (var entityGuid in includedEntities)
                        {
                            query.IncludedExpansionEntities.Add(entityGuid);
                        }

                        foreach (var entityGuid in excludedEntities)
                        {
                            query.ExcludedExpansionEntities.Add(entityGuid);
                        }

                        // Update query for archivers
                        foreach (var archiverId in m_archiverIds)
                        {
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(archiverId);
                            if (entity != null && entity.Type == EntityType.Role && entity.Running)
                            {
                                query.QueryEntities.Add(archiverId, new ReportQueryBase.ReportQueryData(archiverId, EntityType.Role));
                            }
                        }
                    }

                    break;

                case RestoreType.Manual:
                    {
                        query.ContainsOnlyArchiverEntities = true;
                        // Entities that are not running roles are left out; if none remain, the
                        // query has no query entities.
                        foreach (Guid entityGuid in includedEntities)
                        {
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                            if (entity != null && entity.Type == EntityType.Role && entity.Running)
                            {
                                query.QueryEntities.Add(entityGuid, new ReportQueryBase.ReportQueryData(entityGuid, EntityType.Role));
                            }
                        }
                    }
                    break;

                case RestoreType.Custom:
                    {
                        query.ContainsOnlyArchiverEntities = true;
                        // With zero or several included entities, Custom leaves the query entities
                        // empty and the destination agent unset.
                        if (includedEntities.Count == 1) // Restore custom only supports one source archiver
                        {
                            IBOEntity entity = Proxy.EntityManager.GetEntity<IBOEntity>(includedEntities[0]);
                            if (entity != null && entity.Type == EntityType.Role && entity.Running)
                            {
                                query.QueryEntities.Add(includedEntities[0], new ReportQueryBase.ReportQueryData(includedEntities[0], EntityType.Role));
                            }

                            // Push custom path only when source is RestoreType.Custom
                            query.DestinationAgentId = customAgentId;
                        }

                        break;
                    }
            }

            // Every restore type other than Custom gets an empty custom folder path.
            query.CustomFolderPath = restoreType == RestoreType.Custom ? customPath : "";

            // The start is inclusive and the end exclusive.
            query.TimeRange = new DataRange<DateTime>(startTime, FieldRangeType.InclusiveStartTime, endTime, FieldRangeType.ExclusiveEndTime);
            query.SortOrder = SortingOption.SortByDateDescending;

            // Gets the max number of results from the performance options.
            var performanceOptions = Workspace.Options["Performance"];
            if (performanceOptions != null)
            {
                object dvrCount = performanceOptions["MaxCameraPerReportsResult"];

                if (dvrCount is int)
                {
                    query.MaxResultsCount = (int)dvrCount;
                }
            }
            else
            {
                query.MaxResultsCount = 500;
            }

            // The stored result replaces any earlier one, so completion of a previous GetBackups
            // query no longer matches the cookie and is ignored.
            IAsyncResult asyncResult = Proxy.ReportManager.BeginReportQuery(query, OnBackupQueryCompleted, null);
            m_backupQueryAsyncResult = asyncResult as ReportQueryAsyncResult;
        }

        /// <summary>
        /// Initializes the specified workspace.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            // The workspace must also implement the interface this cast targets, otherwise the
            // cast throws InvalidCastException.
            Workspace = (Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace)workspace;
            Proxy = Workspace.Proxy;

            // Only logon and logoff are hooked here; report and entity events are subscribed later
            // in OnProxyLoggedOn.
            SubscribeProxy();

            // Results and warnings are later marshalled to this dispatcher, so this method must
            // run on the thread meant to receive them.
            m_dispatcher = Dispatcher.CurrentDispatcher;
            m_notificationService = Workspace.Services.Get<IBackgroundProcessNotificationService>();
            SubscribeNotificationService();
        }

        /// <summary>
        /// Shows the manual transfer dialog.
        /// </summary>
        public void ShowManualTransferDlg()
        {
            // Any previous dialog is closed before a new one replaces it in the field.
            if (m_manualTransferDlg != null)
            {
                m_manualTransferDlg.Close();
            }

            m_manualTransferDlg = new ManualTransferDlg();
            m_manualTransferDlg.Initialize(Workspace, this);
            m_manualTransferDlg.ShowDialog();
        }

        /// <summary>
        /// Shows the restore archives dialog.
        /// </summary>
        public void ShowRestoreArchivesDlg()
        {
            // Without a workspace the wizard is not shown; the using block disposes the wizard
            // dialog once ShowDialog returns.
            if (Workspace != null)
            {
                using (Lantedor.Platform.Windows.Controls.Wizards.WizardDialog wizardDialog = new Lantedor.Platform.Windows.Controls.Wizards.WizardDialog(new RestoreArchivesWizardStateMachine(Workspace)))
                {
                    wizardDialog.Initialize(Workspace);
                    wizardDialog.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Shows the transfer group details dialog.
        /// </summary>
        public void ShowTransferGroupDetailsDlg(Guid transferGroupId)
        {
            // Any previous details dialog is closed first; its Closed handler stops details
            // monitoring and disposes it.
            if (m_transferGroupDetailsDlg != null)
            {
                m_transferGroupDetailsDlg.Close();
            }

            m_transferGroupDetailsDlg = new TransferGroupDetailsDlg();
            m_transferGroupDetailsDlg.Initialize(Workspace, transferGroupId);
            m_transferGroupDetailsDlg.Closed += OnTransferGroupDetailsDlgClosed;

            // Monitoring starts before ShowDialog so the dialog receives item states while it is
            // shown.
            StartMonitoringTransferDetails(transferGroupId);

            m_transferGroupDetailsDlg.ShowDialog();
        }

        /// <summary>
        /// Starts a manual transfer to send data to external systems.
        /// </summary>
        /// <param name="transferGroupId">TransferGroupId.</param>
        /// <param name="action">Action to execut.</param>
        public void StartManualTransfer(Guid transferGroupId, Lantedor.Synergis.Routables.Actions.Action action)
        {
            // Only StartArchiverTransferAction instances are sent; any other action is ignored,
            // and the action's own recipients are used for the offline check.
            var v = action as StartArchiverTransferAction;
            if (v == null)
            {
                return;
            }

            StartTransferActions(new List<StartArchiverTransferAction>() { v }, v.Recipients);
        }

        /// <summary>
        /// Starts monitoring transfer details of a transfer group.
        /// </summary>
        /// <param name="transferGroupId">The transfer group ID.</param>
        public void StartMonitoringTransferDetails(Guid transferGroupId)
        {
            // A pending restart timer is stopped so it cannot start a second query after this one.
            m_transferDetailsStateQueryTimer.Stop();

            // StopMonitoringTransferDetails clears m_currentMonitoredTransferGroupId when a query
            // was running, so the id is assigned after it; callers that pass that field still work
            // because the value was already copied into the parameter.
            StopMonitoringTransferDetails();
            m_currentMonitoredTransferGroupId = transferGroupId;

            UpdateTransferDetailsStateQuery();

            // With at least one needed owner queried, the query starts, and fewer queried roles
            // than owner roles flags the dialog. Example: owners R1 and R2 with only R1 running
            // gives 1 of 2 and sets AreOwnersOffline.
            if (m_transferDetailsStateQuery.QueryEntities.Count > 0)
            {
                m_transferDetailsStateQueryTime = DateTime.UtcNow;

                m_transferDetailsStateQueryId = Proxy.ReportManager.BeginReportQuery(m_transferDetailsStateQuery, m_queryTimeout);
                Logger.TraceDebug("Started monitoring transfer details for transfer group {0} for {1} minutes.", transferGroupId, (int)m_transferDetailsStateQuery.TotalDuration.TotalMinutes);

                if (GetTransferGroupOwnersRoles(m_currentMonitoredTransferGroupId).Count != m_transferDetailsStateQuery.QueryEntities.Count && m_transferGroupDetailsDlg != null)
                {
                    m_transferGroupDetailsDlg.AreOwnersOffline = true;
                }
            }
            else if (m_transferGroupDetailsDlg != null)
            {
                // With no owner to query, the dialog stops waiting for results and shows its
                // owners offline.
                m_transferGroupDetailsDlg.IsWaitingForResults = false;
                m_transferGroupDetailsDlg.AreOwnersOffline = true;
            }

            // Set whether or not a query started, so entity events can start it once an owner
            // comes online.
            m_isMonitoringTransferDetails = true;
        }

        /// <summary>
        /// Starts the monitoring transfer groups.
        /// </summary>
        public void StartMonitoringTransferGroups()
        {
            // The public overload watches all transfers, not only active ones.
            StartMonitoringTransferGroups(false);
        }

        /// <summary>
        /// Starts a restore by sending it to server.
        /// </summary>
        /// <param name="archiveInfos">The archive infos.</param>
        /// <param name="protectionPeriod">The protection period.</param>
        public void StartRestore(IList<ArchiveInfo> archiveInfos, TimeSpan protectionPeriod)
        {
            // One restore is one transfer group.
            var restoreSourceIds = new List<Guid>();

            // Archive infos are grouped by archiver agent. Example: cameras A and B on agent X and
            // camera C on agent Y give two actions, X with A and B and Y with C, both with the
            // same TransferGroupId, so the whole restore is one transfer group.
            var restoreDictionnary = new Dictionary<Guid, List<ArchiveInfo>>(); // <ArchiverAgentId, ArchiveInfos>
            foreach (var archiveInfo in archiveInfos)
            {
                if (restoreDictionnary.ContainsKey(archiveInfo.ArchiverAgentId))
                {
                    restoreDictionnary[archiveInfo.ArchiverAgentId].Add(archiveInfo);
                }
                else
                {
                    restoreDictionnary.Add(archiveInfo.ArchiverAgentId, new List<ArchiveInfo> { archiveInfo });
                }
            }

            Guid restoreId = Guid.NewGuid();
            // All actions are added inside one event transaction, which ends only after the
            // offline check.
            int transaction = Proxy.EventManager.BeginEventTransaction();
            foreach (var archiveInfoList in restoreDictionnary.Values)
            {
                Guid archiverAgentId = archiveInfoList.First().ArchiverAgentId;
                // Only the first info's archive source is used as recipient for the whole agent
                // group.
                Guid archiverSourceId = archiveInfoList.First().ArchiveSourceId;

                if (!restoreSourceIds.Contains(archiverSourceId))
                {
                    restoreSourceIds.Add(archiverSourceId);
                }

                var restores = new List<VideoRestoreAction.Restore>();

                foreach (ArchiveInfo archiveInfo in archiveInfoList)
                {
                    // Each file interval is clipped to the info's own time range by GetRestores.
                    restores.AddRange(GetRestores(archiveInfo));
                }

                var action = new VideoRestoreAction();
                action.TransferGroupId = restoreId;
                // Name pattern: localized prefix, underscore, local date as yyyy-MM-dd,
                // underscore, local hour, the letter h, minutes and min.
                action.FriendlyName = $"{TLanguage.GetString(268435469)}_{DateTime.Now.ToString("yyyy")}-{DateTime.Now.ToString("MM")}-{DateTime.Now.ToString("dd")}_{DateTime.Now.ToString("HH")}h{DateTime.Now.ToString("mm")}min"; // Restore
                action.Restores.AddRange(restores);
                action.ProtectionPeriod = protectionPeriod;

                action.DestinationAgentId = archiverAgentId;
                action.Recipient = archiverSourceId;
                action.SourceApplication = Proxy.ApplicationGuid;
                action.HandledByClient = false;
                action.Schedule = Lantedor.Synergis.Common.Guids.AlwaysSchedule;
                Proxy.EventManager.AddRoutable(transaction, action);

                var builder = new System.Text.StringBuilder();

                foreach (VideoRestoreAction.Restore restore in restores)
                {
                    // One log line per restored file with its clipped range.
                    builder.AppendLine("{0} from {1} to {2}.", restore.FilePath, restore.StartTime, restore.EndTime);
                }

                Logger.TraceInformation(new Lantedor.Diagnostics.Logging.TraceEntry("Started video restore.") { DetailedMessage = builder.ToString() });
            }

            // Any offline recipient raises a warning box before the transaction ends.
            CheckForOfflineRecipient(restoreSourceIds);
            Proxy.EventManager.EndEventTransaction(transaction);

            // Monitoring restarts for all groups so the new restore's states are picked up.
            StartMonitoringTransferGroups();
        }

        /// <summary>
        /// Starts a transfer to send data to external systems.
        /// </summary>
        /// <param name="transferGroupId">TransferGroupId.</param>
        public void StartTransfer(Guid transferGroupId)
        {
            StartTransfer(new List<Guid>() { transferGroupId });
        }

        /// <summary>
        /// Starts a transfer to send data to external systems.
        /// </summary>
        /// <param name="transferGroupIds">List of TransferGroupId.</param>
        public void StartTransfer(IEnumerable<Guid> transferGroupIds)
        {
            // Collects each owner role once for the offline warning.
            HashSet<Guid> recipientIds = new HashSet<Guid>();

            List<StartArchiverTransferAction> actions = new List<StartArchiverTransferAction>();
            foreach (var transferGroupId in transferGroupIds)
            {
                // Groups that do not resolve to an entity, or have no owner roles, send no action.
                IBOTransferGroup transferGroup = Proxy.EntityManager.GetEntity<IBOTransferGroup>(transferGroupId);
                if (transferGroup != null)
                {
                    var roles = GetTransferGroupOwnersRoles(transferGroup);
                    if (roles.Count > 0)
                    {
                        foreach (var role in roles)
                        {
                            var v = new StartArchiverTransferAction();
                            v.TransferGroupId = transferGroup.EntityGuid;
                            // Generic stays as type for group types not mapped below, such as
                            // ArchivePartialDeletion.
                            v.TransferType = ArchiverTransferType.Generic;

                            switch (transferGroup.TransferGroupType)
                            {
                                case TransferGroupType.SystemFileDisplay:
                                    v.TransferType = ArchiverTransferType.SystemFileDisplay;
                                    break;

                                case TransferGroupType.ArchiveTransfer:
                                    v.TransferType = ArchiverTransferType.ArchiveTransfer;
                                    break;

                                case TransferGroupType.ArchiveConsolidation:
                                    v.TransferType = ArchiverTransferType.ArchiveConsolidation;
                                    break;

                                case TransferGroupType.Generic:
                                    v.TransferType = ArchiverTransferType.Generic;
                                    break;
                            }

                            v.Schedule = Lantedor.Synergis.Common.Guids.AlwaysSchedule;
                            v.Timestamp = DateTime.UtcNow;
                            v.SourceApplication = Proxy.ApplicationGuid;
                            // Each action has one recipient, so a group with two owner roles
                            // yields two actions.
                            v.Recipients.Add(role);

                            recipientIds.Add(role);

                            actions.Add(v);
                        }
                    }
                }
            }

            // All actions go out in one transaction, after which monitoring restarts and offline
            // recipients are reported.
            StartTransferActions(actions, recipientIds);
        }

        /// <summary>
        /// Stops monitoring transfer details.
        /// </summary>
        public void StopMonitoringTransferDetails()
        {
            // When no query is running, only the flag is cleared and
            // m_currentMonitoredTransferGroupId keeps its value.
            if (m_transferDetailsStateQueryId > -1)
            {
                Guid idTransferGroup = m_currentMonitoredTransferGroupId;
                m_currentMonitoredTransferGroupId = Guid.Empty;

                Proxy.ReportManager.CancelQuery(m_transferDetailsStateQueryId);
                m_transferDetailsStateQueryId = -1;
                Logger.TraceDebug("Stopped monitoring transfer details for transfer group {0}.", idTransferGroup);
            }

            m_isMonitoringTransferDetails = false;
        }

        /// <summary>
        /// Stops monitoring transfer groups.
        /// </summary>
        public void StopMonitoringTransferGroups()
        {
            // This overload calls the private one with false, which restarts monitoring in
            // active-only mode rather than only cancelling.
            StopMonitoringTransferGroups(false);
        }

        /// <summary>
        /// Stops a restore by destroying the restored archives.
        /// </summary>
        /// <param name="restoreId">The restore id</param>
        /// <param name="agentIds">The restore agent's ids.</param>
        public void StopRestore(Guid restoreId, IEnumerable<Guid> agentIds)
        {
            // All stop requests go out in one event transaction.
            int transaction = Proxy.EventManager.BeginEventTransaction();

            foreach (var agentId in agentIds)
            {
                // Agents that do not resolve are skipped; each resolved agent gets one stop
                // request addressed to its role.
                IBOAgent agent = Proxy.EntityManager.GetEntity<IBOAgent>(agentId);
                if (agent != null)
                {
                    var action = new VideoRestoreAction();
                    action.TransferGroupId = restoreId;

                    action.DestinationAgentId = agentId;
                    action.Recipient = agent.RoleId;
                    action.SourceApplication = Proxy.ApplicationGuid;
                    action.HandledByClient = false;
                    action.Schedule = Lantedor.Synergis.Common.Guids.AlwaysSchedule;
                    action.RequestToStop = true;

                    Proxy.EventManager.AddRoutable(transaction, action);
                }
            }

            Proxy.EventManager.EndEventTransaction(transaction);
        }

        /// <summary>
        /// Stops a transfer.
        /// </summary>
        /// <param name="transferGroupId">TransferGroupId.</param>
        public void StopTransfer(Guid transferGroupId)
        {
            StopTransfer(new List<Guid>() { transferGroupId });
        }

        /// <summary>
        /// Stops a transfer.
        /// </summary>
        /// <param name="transferGroupIds">List of TransferGroupId.</param>
        public void StopTransfer(IEnumerable<Guid> transferGroupIds)
        {
            HashSet<Guid> recipientIds = new HashSet<Guid>();

            List<StopArchiverTransferAction> actions = new List<StopArchiverTransferAction>();

            foreach (var transferGroupId in transferGroupIds)
            {
                // The Guid overload falls back to cached states when the group entity no longer
                // resolves, so a removed group can still be stopped through its cached archivers.
                var roles = GetTransferGroupOwnersRoles(transferGroupId);
                if (roles.Count > 0)
                {
                    foreach (var role in roles)
                    {
                        var v = new StopArchiverTransferAction();
                        v.TransferGroupId = transferGroupId;
                        // Stop stays as type when the group does not resolve or its type is not
                        // mapped below.
                        v.TransferType = ArchiverTransferType.Stop;

                        IBOTransferGroup transferGroup = Proxy.EntityManager.GetEntity<IBOTransferGroup>(transferGroupId);
                        if (transferGroup != null)
                        {
                            switch (transferGroup.TransferGroupType)
                            {
                                case TransferGroupType.SystemFileDisplay:
                                    v.TransferType = ArchiverTransferType.SystemFileDisplay;
                                    break;

                                case TransferGroupType.ArchiveConsolidation:
                                    v.TransferType = ArchiverTransferType.ArchiveConsolidation;
                                    break;

                                case TransferGroupType.ArchiveTransfer:
                                    v.TransferType = ArchiverTransferType.ArchiveTransfer;
                                    break;

                                case TransferGroupType.Generic:
                                    v.TransferType = ArchiverTransferType.Generic;
                                    break;
                            }
                        }

                        v.Schedule = Lantedor.Synergis.Common.Guids.AlwaysSchedule;
                        v.SourceApplication = Proxy.ApplicationGuid;
                        v.Timestamp = DateTime.UtcNow;
                        v.Recipients.Add(role);

                        recipientIds.Add(role);

                        actions.Add(v);
                    }
                }
            }

            // Unlike the start path, monitoring is not restarted after the stop actions are sent.
            StopTransferActions(actions, recipientIds);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Adds the role if it an archiver.
        /// </summary>
        /// <param name="roleGuid">The role.</param>
        /// <returns><c>true</c> if the role is an archiver.</returns>
        private bool AddRoleIfArchiver(Guid roleGuid)
        {
            // True only when the role is an archiver and was not known before; in that case the id
            // is also recorded.
            if (!IsArchiverRole(roleGuid) || m_archiverIds.Contains(roleGuid))
            {
                return false;
            }

            m_archiverIds.Add(roleGuid);
            return true;
        }

        /// <summary>
        /// Check if the role is archiver.
        /// </summary>
        /// <param name="roleGuid">The role unique identifier.</param>
        /// <returns><c>true</c> if the role is an archiver.</returns>
        private bool IsArchiverRole(Guid roleGuid)
        {
            // Guid.Empty is rejected without a lookup.
            if (roleGuid == Guid.Empty)
            {
                return false;
            }

            // Fetched with the Name valid flag; a role whose RoleType is the archiver role guid
            // counts as an archiver.
            IBORole dvrRole = Proxy.EntityManager.GetEntity<IBORole>(roleGuid, EntityType.Role, ValidFlags.Name);
            if (dvrRole != null && dvrRole.RoleType == Lantedor.Sentinel.Common.Config.Define.RoleGuids.Archiver)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the image source from transfer group type.
        /// </summary>
        /// <param name="type">The transfer group type.</param>
        /// <returns>Type of the <see cref="ImageSource" /></returns>
        private static ImageSource GetImageFromTransferGroupType(TransferGroupType type)
        {
            // Transfer and consolidation share one image; any type not listed returns null.
            switch (type)
            {
                case TransferGroupType.ArchiveTransfer:
                case TransferGroupType.ArchiveConsolidation:
                    return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.ArchiveTransfer);
                case TransferGroupType.ArchivePartialDeletion:
                    return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.DeletedBookmark);
                case TransferGroupType.Generic:
                    return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.ExportVideo);
                case TransferGroupType.SystemFileDisplay:
                    return Lantedor.Sentinel.Resources.ImageProvider.GetImageSource(Lantedor.Sentinel.Common.Enumerations.Images.SmallImage.SystemEvents);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns the list of restore from an archive info.
        /// </summary>
        /// <param name="archiveInfo">Archive information.</param>
        /// <returns>Type of the <see cref="VideoRestoreAction.Restore" /></returns>
        private static IEnumerable<VideoRestoreAction.Restore> GetRestores(ArchiveInfo archiveInfo)
        {
            // Keeps the part of each file inside the info's range, both ends inclusive. Example: a
            // file from 10:00 to 11:00 and a range from 10:30 to 12:00 give 10:30 to 11:00; a file
            // ending exactly at the range start gives a zero-length restore; files fully outside
            // are skipped.
            var restores = new List<VideoRestoreAction.Restore>();

            foreach (ArchiveFileInfo archiveFileInfo in archiveInfo.ArchiveFileInfos)
            {
                if (archiveFileInfo.StartTime <= archiveInfo.EndTime && archiveFileInfo.EndTime >= archiveInfo.StartTime)
                {
                    DateTime restoreStartTime = archiveFileInfo.StartTime < archiveInfo.StartTime ? archiveInfo.StartTime : archiveFileInfo.StartTime;
                    DateTime restoreEndTime = archiveFileInfo.EndTime > archiveInfo.EndTime ? archiveInfo.EndTime : archiveFileInfo.EndTime;

                    restores.Add(new VideoRestoreAction.Restore(archiveFileInfo.Path, restoreStartTime, restoreEndTime));
                }
            }

            return restores;
        }

        /// <summary>
        /// Gets the result from transfer state status.
        /// </summary>
        /// <param name="transferStatus">The transfer status as Int.</param>
        /// <returns>The result.</returns>
        private static Result GetResultFromStatus(int transferStatus)
        {
            // Success maps to Success, Partial and Stopped to Warning, and every other status,
            // including ones still running, to Fail.
            switch ((TransferStateStatus)transferStatus)
            {
                case TransferStateStatus.Success:
                    return Result.Success;

                case TransferStateStatus.Partial:
                case TransferStateStatus.Stopped:
                    return Result.Warning;

                default:
                    return Result.Fail;
            }
        }

        /// <summary>
        /// Warns the user if any of the recipients is offline.
        /// </summary>
        /// <param name="recipientIds">The recipient ids.</param>
        private void CheckForOfflineRecipient(IEnumerable<Guid> recipientIds)
        {
            // Duplicate ids are dropped; the query loads each recipient's Running flag before it
            // is read below.
            var query = new EntityGuidQuery();
            foreach (Guid recipientId in recipientIds.Distinct())
            {
                query.QueryData.Add(recipientId, new EntityGuidQueryData(recipientId, 0, ValidFlags.Running));
            }

            var result = Proxy.EntityManager.ExecuteEntityQuery(query);
            // At most one warning is shown, for the first returned recipient that is not running;
            // an unsuccessful or empty query shows nothing.
            if (result.Successful && result.ResultCount > 0)
            {
                foreach (Guid recipientId in result.Results)
                {
                    var entity = Proxy.EntityManager.GetEntity<IBOEntity>(recipientId);
                    if (entity != null && !entity.Running)
                    {
                        EmoMessageBox.Show(
                            TLanguage.GetString(268435668),
                            string.Empty,
                            TLanguage.GetString(2322),
                            EmoMessageBoxImage.Warning);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the transfer group owners roles.
        /// </summary>
        /// <param name="transferGroupId">The transfer group identifier.</param>
        /// <returns>List of <see cref="Guid"/></returns>
        private List<Guid> GetTransferGroupOwnersRoles(Guid transferGroupId)
        {
            // When the group entity does not resolve, owners come from cached states: each state's
            // archive source is looked up as an archiver agent and its role added once. With no
            // cached states the result is empty.
            var transferGroup = Proxy.EntityManager.GetEntity<IBOTransferGroup>(transferGroupId);
            if (transferGroup == null)
            {
                // Get the roles from TransferGroupStates.
                List<TransferGroupState> stateList;
                if (m_currentTransferGroupStates.TryGetValue(transferGroupId, out stateList))
                {
                    var roles = new List<Guid>();
                    foreach (var state in stateList)
                    {
                        var archiver = Proxy.EntityManager.GetEntity<IBOArchiverAgent>(state.ArchiveSourceId);
                        if (archiver != null && !roles.Contains(archiver.RoleId))
                        {
                            roles.Add(archiver.RoleId);
                        }
                    }

                    return roles;
                }

                return new List<Guid>();
            }
            else
            {
                return GetTransferGroupOwnersRoles(transferGroup);
            }
        }

        /// <summary>
        /// Gets the transfer group owners roles.
        /// </summary>
        /// <param name="transferGroup">The transfer group.</param>
        /// <returns>List of <see cref="Guid"/></returns>
        private List<Guid> GetTransferGroupOwnersRoles(IBOTransferGroup transferGroup)
        {
            var roleList = new List<Guid>();
            // Owner roles depend on the group type: the owners' roles for display, generic and
            // consolidation groups, the destination from the config for transfer groups, and none
            // for any other type.
            switch (transferGroup.TransferGroupType)
            {
                case TransferGroupType.SystemFileDisplay:
                case TransferGroupType.Generic:
                case TransferGroupType.ArchiveConsolidation:
                    roleList.AddRange(transferGroup.Owners.Roles);
                    break;

                case TransferGroupType.ArchiveTransfer:
                    TransferGroupXml xml = null;

                    // A config that cannot be deserialized is logged and yields no role.
                    try
                    {
                        xml = TransferGroupXml.Deserialize(transferGroup.Config);
                    }
                    catch (Exception ex)
                    {
                        Logger.TraceError(ex, $"Exception when deserializing TransferGroupXml of TransferGroup {transferGroup.EntityGuid}");
                    }

                    // An empty destination adds no role.
                    if (xml != null && xml.Destination != Guid.Empty)
                    {
                        roleList.Add(xml.Destination);
                    }
                    break;
            }

            return roleList;
        }

        /// <summary>
        /// Gets the transfer group states from result.
        /// </summary>
        /// <param name="transferGroupTable">The transfer group table.</param>
        /// <param name="transferGroupProgressTable">The transfer group progress table.</param>
        /// <param name="e">The <see cref="ReportQueryResultReceivedEventArgs" /> instance containing the event data.</param>
        /// <returns>List of <see cref="TransferGroupState" />.</returns>
        private List<TransferGroupState> GetTransferGroupStates(
            VideoTransferStateDataSet.TransferGroupStateDataTable transferGroupTable,
            VideoTransferStateDataSet.TransferGroupStateProgressDataTable transferGroupProgressTable,
            ReportQueryResultReceivedEventArgs e)
        {
            // Returns the states touched by this result: group rows first, then cached states
            // reached only through progress rows; every returned state is logged.
            var stateList = new List<TransferGroupState>();
            if (transferGroupTable != null && transferGroupTable.Rows.Count > 0)
            {
                // Check if we are processing a new query result source.
                var newQueryResultSource = e.MessageId == m_transferGroupsStateQueryId && !m_currentQueryResultSources.ContainsKey(e.QueryResultSource);

                foreach (var row in transferGroupTable.Rows)
                {
                    var transferGroupStateRow = row as VideoTransferStateDataSet.TransferGroupStateRow;
                    if (transferGroupStateRow != null)
                    {
                        TransferGroupState state = null;

                        // Find the state for this archiver if present, otherwise create it.
                        List<TransferGroupState> list;
                        // Looks for the cached state of this group from the same archive source.
                        if (m_currentTransferGroupStates.TryGetValue(transferGroupStateRow.TransferGroupId, out list))
                        {
                            foreach (var st in list)
                            {
                                if (st.ArchiveSourceId == transferGroupStateRow.ArchiveSourceGuid)
                                {
                                    state = st;
                                    break;
                                }
                            }
                        }

                        // A state not cached yet for this group and source is created and stored,
                        // so the next result updates the same object.
                        if (state == null)
                        {
                            state = new TransferGroupState();
                            if (m_currentTransferGroupStates.ContainsKey(transferGroupStateRow.TransferGroupId))
                            {
                                m_currentTransferGroupStates[transferGroupStateRow.TransferGroupId].Add(state);
                            }
                            else
                            {
                                m_currentTransferGroupStates.Add(transferGroupStateRow.TransferGroupId, new List<TransferGroupState> { state });
                            }
                        }

                        // Update the states.
                        state.RoleId = e.QueryResultSource;
                        // RoleId, set just above, records which role's query reported the state;
                        // the stopped-archiver and auxiliary-archiver handlers filter on it.
                        state.ArchiveSourceId = transferGroupStateRow.ArchiveSourceGuid;
                        state.TransferGroupId = transferGroupStateRow.TransferGroupId;
                        state.Type = (TransferGroupType)transferGroupStateRow.Type;
                        state.Status = transferGroupStateRow.Status;
                        state.LastTransferStart = transferGroupStateRow.LastTransferStart;
                        state.LastTransferEnd = transferGroupStateRow.LastTransferEnd;
                        state.Name = transferGroupStateRow.Name;
                        state.NextTransferStart = transferGroupStateRow.NextTransferStart;
                        state.LastTransferStatus = transferGroupStateRow.LastTransferStatus;
                        state.RequestingUser = transferGroupStateRow.RequestingUser;

                        stateList.Add(state);

                        // Update the Query Result Sources, but only at the beginning of the query results result reception.
                        if (newQueryResultSource)
                        {
                            // The first result rebuilds this role's set of reported groups and
                            // strikes each group from the role's set kept from the previous query.
                            if (m_currentQueryResultSources.ContainsKey(e.QueryResultSource))
                            {
                                m_currentQueryResultSources[e.QueryResultSource].Add(state.TransferGroupId);
                            }
                            else
                            {
                                m_currentQueryResultSources.Add(e.QueryResultSource, new HashSet<Guid> { state.TransferGroupId });
                            }

                            // Verify the old query results to clean up the obsolete TransferGroups
                            if (m_oldQueryResultSources.ContainsKey(e.QueryResultSource))
                            {
                                m_oldQueryResultSources[e.QueryResultSource].Remove(state.TransferGroupId);
                            }
                        }
                    }
                }

                // If states are removed, remove them and report the transfer group being removed.
                if (newQueryResultSource)
                {
                    // What remains in this role's old set was not reported again; groups still
                    // listed under another role's old set are kept back. Example: role R reported
                    // A, B and C before and now reports A and C, leaving B; if no other old set
                    // holds B, TransferGroupsRemoved is raised with B.
                    if (TransferGroupsRemoved != null && m_oldQueryResultSources.ContainsKey(e.QueryResultSource))
                    {
                        var removeTransferGroups = new List<Guid>(m_oldQueryResultSources[e.QueryResultSource]);
                        foreach (var queryResultSource in m_oldQueryResultSources)
                        {
                            if (queryResultSource.Key != e.QueryResultSource)
                            {
                                foreach (Guid transferGroup in queryResultSource.Value)
                                {
                                    if (removeTransferGroups.Contains(transferGroup))
                                    {
                                        removeTransferGroups.Remove(transferGroup);
                                    }
                                }
                            }
                        }

                        if (removeTransferGroups.Count > 0)
                        {
                            TransferGroupsRemoved(this, new TransferRemovedEventArgs(removeTransferGroups));
                        }
                    }

                    // The old set is dropped even without subscribers, so each role is checked
                    // once per query.
                    m_oldQueryResultSources.Remove(e.QueryResultSource);
                }
            }

            // Continue with the progress
            if (transferGroupProgressTable != null && transferGroupProgressTable.Rows.Count > 0)
            {
                // Progress rows look first in this result's states, then in the cache; a cached
                // state found there is appended so its new progress is reported too, and rows with
                // no state are ignored.
                foreach (var row in transferGroupProgressTable.Rows)
                {
                    var stateRow = row as VideoTransferStateDataSet.TransferGroupStateProgressRow;
                    if (stateRow != null)
                    {
                        var state = stateList.FirstOrDefault(x => x.ArchiveSourceId == stateRow.ArchiveSourceGuid && x.TransferGroupId == stateRow.TransferGroupId);

                        // If not found, check the one we obtained before
                        if (state == null)
                        {
                            List<TransferGroupState> list;
                            if (m_currentTransferGroupStates.TryGetValue(stateRow.TransferGroupId, out list))
                            {
                                foreach (var st in list)
                                {
                                    if (st.ArchiveSourceId == stateRow.ArchiveSourceGuid)
                                    {
                                        state = st;
                                        break;
                                    }
                                }
                            }

                            if (state != null)
                            {
                                stateList.Add(state); // Add the old state on top.
                            }
                        }

                        if (state != null)
                        {
                            state.Progress = stateRow.Progression;
                            state.Bitrate = stateRow.Bitrate;
                            state.TransferredDataSize = stateRow.TransferredDataSize;
                        }
                    }
                }
            }

            // Logging covers only the states touched by this result.
            foreach (var state in stateList)
            {
                LogTransferGroupState(state);
            }

            return stateList;
        }

        /// <summary>
        /// Gets the transfer item states from result.
        /// </summary>
        /// <param name="transferItemTable">The transfer item table.</param>
        /// <param name="transferItemProgressTable">The transfer item progress table.</param>
        /// <param name="e">The <see cref="ReportQueryResultReceivedEventArgs" /> instance containing the event data.</param>
        /// <returns>List of <see cref="TransferItemState" />.</returns>
        private List<TransferItemState> GetTransferItemStates(
            VideoTransferStateDataSet.TransferItemStateDataTable transferItemTable,
            VideoTransferStateDataSet.TransferItemStateProgressDataTable transferItemProgressTable,
            ReportQueryResultReceivedEventArgs e)
        {
            // Item rows are not tracked per query result source, so items are never reported as
            // removed.
            var stateList = new List<TransferItemState>();
            if (transferItemTable != null)
            {
                foreach (var row in transferItemTable.Rows)
                {
                    var transferItemStateRow = row as VideoTransferStateDataSet.TransferItemStateRow;
                    if (transferItemStateRow != null)
                    {
                        TransferItemState state = null;
                        List<TransferItemState> list;
                        // Cached item states are keyed by group and matched on archive source,
                        // camera and transfer guid.
                        if (m_currentTransferItemStates.TryGetValue(transferItemStateRow.TransferGroupId, out list))
                        {
                            foreach (var st in list)
                            {
                                if (transferItemStateRow.ArchiveSourceGuid == st.ArchiveSourceId
                                    && transferItemStateRow.Camera == st.CameraId
                                    && transferItemStateRow.TransferGuid == st.TransferGuid)
                                {
                                    state = st;
                                    break;
                                }
                            }
                        }

                        // If results are not found, add them
                        if (state == null)
                        {
                            state = new TransferItemState();
                            if (m_currentTransferItemStates.ContainsKey(transferItemStateRow.TransferGroupId))
                            {
                                m_currentTransferItemStates[transferItemStateRow.TransferGroupId].Add(state);
                            }
                            else
                            {
                                m_currentTransferItemStates.Add(transferItemStateRow.TransferGroupId, new List<TransferItemState> { state });
                            }
                        }

                        // Update the states.
                        state.RoleId = e.QueryResultSource;
                        state.ArchiveSourceId = transferItemStateRow.ArchiveSourceGuid;
                        state.TransferGroupId = transferItemStateRow.TransferGroupId;
                        state.TransferGuid = transferItemStateRow.TransferGuid;

                        state.Status = transferItemStateRow.Status;
                        state.LastTransferStart = transferItemStateRow.LastTransferStart;
                        state.LastTransferEnd = transferItemStateRow.LastTransferEnd;
                        state.LastTransferStatus = transferItemStateRow.LastTransferStatus;

                        state.CameraId = transferItemStateRow.Camera;
                        state.CameraName = transferItemStateRow.CameraName;
                        state.ErrorCode = transferItemStateRow.ErrorCode;
                        state.ErrorDetails = transferItemStateRow.ErrorDetails;

                        stateList.Add(state);
                    }
                }
            }

            // Continue with the progress
            if (transferItemProgressTable != null)
            {
                // Same two-step lookup as for group progress, with camera and transfer guid added
                // to the match.
                foreach (var row in transferItemProgressTable.Rows)
                {
                    var stateRow = row as VideoTransferStateDataSet.TransferItemStateProgressRow;
                    if (stateRow != null)
                    {
                        var state = stateList.FirstOrDefault(x => x.ArchiveSourceId == stateRow.ArchiveSourceGuid && x.TransferGroupId == stateRow.TransferGroupId && x.CameraId == stateRow.Camera && x.TransferGuid == stateRow.TransferGuid);

                        // If not found, check the one we obtained before
                        if (state == null)
                        {
                            List<TransferItemState> list;
                            if (m_currentTransferItemStates.TryGetValue(stateRow.TransferGroupId, out list))
                            {
                                foreach (var st in list)
                                {
                                    if (stateRow.ArchiveSourceGuid == st.ArchiveSourceId && stateRow.Camera == st.CameraId
                                        && stateRow.TransferGuid == st.TransferGuid)
                                    {
                                        state = st;
                                        break;
                                    }
                                }
                            }

                            if (state != null)
                            {
                                stateList.Add(state); // Add the old state on top.
                            }
                        }

                        if (state != null)
                        {
                            state.Progress = stateRow.Progression;
                            state.Bitrate = stateRow.Bitrate;
                            state.TransferredDataSize = stateRow.TransferredDataSize;
                        }
                    }
                }
            }

            foreach (var state in stateList)
            {
                LogTransferItemState(state);
            }

            return stateList;
        }

        /// <summary>
        /// Logs the state of the transfer group.
        /// </summary>
        /// <param name="state">The state.</param>
        private void LogTransferGroupState(TransferGroupState state)
        {
            // Running states log at debug level, success at information and Stopped or Partial at
            // error; any other status is not logged.
            switch ((TransferStateStatus)state.Status)
            {
                case TransferStateStatus.Transferring:
                case TransferStateStatus.Waiting:
                    Logger.TraceDebug("Transfer group {0} ({1}) is transferring. Progress: {2} %, Bitrate: {3} byte/s, Transferred data: {4} bytes.", state.TransferGroupId, state.Name, state.Progress, state.Bitrate, state.TransferredDataSize);
                    break;

                case TransferStateStatus.Success:
                    Logger.TraceInformation("Transfer group {0} ({1}) successfully transferred. Transferred data: {2} bytes.", state.TransferGroupId, state.Name, state.TransferredDataSize);
                    break;

                case TransferStateStatus.Stopped:
                case TransferStateStatus.Partial:
                    Logger.TraceError("Transfer group {0} ({1}) failed to transfer.", state.TransferGroupId, state.Name);
                    break;
            }
        }

        /// <summary>
        /// Logs the state of the transfer item.
        /// </summary>
        /// <param name="state">The state.</param>
        private void LogTransferItemState(TransferItemState state)
        {
            // Same levels as for groups; failures add the error code as a TransferResultCode and
            // the error details as detailed message.
            var statusCode = (TransferStateStatus)state.Status;
            switch (statusCode)
            {
                case TransferStateStatus.Transferring:
                case TransferStateStatus.Waiting:
                    Logger.TraceDebug("Transfer group {0} item {1} is transferring. Progress: {2} %, Bitrate: {3} byte/s, Transferred data: {4} bytes.", state.TransferGroupId, state.CameraId, state.Progress, state.Bitrate, state.TransferredDataSize);
                    break;

                case TransferStateStatus.Success:
                    Logger.TraceInformation("Transfer group {0} item {1} successfully transferred. Transferred data: {2} bytes.", state.TransferGroupId, state.CameraId, state.TransferredDataSize);
                    break;

                case TransferStateStatus.Stopped:
                case TransferStateStatus.Partial:
                    Logger.TraceError(new Lantedor.Diagnostics.Logging.TraceEntry("Transfer group {0} item {1} failed to transfer. Error: {2}.", state.TransferGroupId, state.CameraId, (TransferResultCode)state.ErrorCode) { DetailedMessage = state.ErrorDetails });
                    break;
            }
        }

        /// <summary>
        /// Prefetches the entities on login.
        /// </summary>
        private void PrefetchEntities()
        {
            // First loads all transfer group ids, records them and fetches their entities with
            // standard, running and security data in one query.
            var entityTypeQuery = new EntityTypeQuery();
            entityTypeQuery.QueryTypeData.Add(new EntityTypeQueryData(EntityType.TransferGroup));
            var result = Proxy.EntityManager.ExecuteEntityQuery(entityTypeQuery);
            if (result.Successful && result.ResultCount > 0)
            {
                var entityGuidQuery = new EntityGuidQuery();

                foreach (Guid transferGroupGuid in result.Results)
                {
                    m_transferGroupIds.Add(transferGroupGuid);
                    entityGuidQuery.AddQuery(transferGroupGuid, EntityType.TransferGroup, ValidFlags.Standard | ValidFlags.Running | ValidFlags.Security);
                }

                Proxy.EntityManager.ExecuteEntityQuery(entityGuidQuery);
            }

            // Then records every archiver external system as an archiver id; this query only has
            // to succeed, and an empty result adds nothing.
            var archiverRoleQuery = new ExternalSystemPageQuery();
            archiverRoleQuery.ExternalSystemTypes.Add(Lantedor.Synergis.Common.Enumerations.ExternalSystemType.Archiver);
            archiverRoleQuery.ValidFlag = Lantedor.Synergis.Common.Enumerations.ValidFlags.Standard | Lantedor.Synergis.Common.Enumerations.ValidFlags.Running;

            result = Proxy.EntityManager.ExecuteEntityQuery(archiverRoleQuery);

            if (result.Successful)
            {
                foreach (Guid role in result.Results)
                {
                    m_archiverIds.Add(role);
                }
            }
        }

        /// <summary>
        /// Process the query results.
        /// </summary>
        /// <param name="result">The query result data set.</param>
        /// <param name="e">The <see cref="ReportQueryResultReceivedEventArgs" /> instance containing the event data.</param>
        private void ProcessQueryResults(VideoTransferStateDataSet result, ReportQueryResultReceivedEventArgs e)
        {
            // Both caches are updated on the calling thread; only the consumers below run on the
            // dispatcher.
            var transferGroupStates = GetTransferGroupStates(result.TransferGroupState, result.TransferGroupStateProgress, e);
            var transferItemStates = GetTransferItemStates(result.TransferItemState, result.TransferItemStateProgress, e);

            System.Action action = () =>
            {
                // Only the first group state decides. For transfer and consolidation groups,
                // processing goes on only when its archive source is the primary archiver named in
                // the reporting role's SpecificXml; other types always go on; no group states at
                // all means nothing is processed.
                var isOnlyMonitoringArchiverDvr = false;

                if (transferGroupStates?.Count > 0)
                {
                    if (transferGroupStates[0].Type == TransferGroupType.ArchiveTransfer || transferGroupStates[0].Type == TransferGroupType.ArchiveConsolidation)
                    {
                        var archiverRole = Proxy.EntityManager.GetEntity<IBORole>(transferGroupStates[0].RoleId);
                        var specificXml = XmlArchiverRole.Deserialize(archiverRole?.SpecificXml);
                        Guid? primaryArchiverId = specificXml?.PrimaryArchiverId;

                        // Check if the transfer group state is from the archiver DVR.
                        // If the DVR role ID is not the same as transfer group state archive source ID, it means the archive source ID
                        // is from the auxiliary archiver, and we only care for the aux archiver if we can also see the parent Dvr.
                        if (primaryArchiverId != null)
                        {
                            if (primaryArchiverId == transferGroupStates[0].ArchiveSourceId)
                            {
                                isOnlyMonitoringArchiverDvr = true;
                            }
                        }
                    }
                    else
                    {
                        // Standard transfer, do not need special treatment.
                        isOnlyMonitoringArchiverDvr = true;
                    }
                }

                if (isOnlyMonitoringArchiverDvr)
                {
                    // Transfer group states report from Archiver DVR only
                    if (m_transferGroupsStateQueryId == e.MessageId)
                    {
                        // The message ids are read again when the action runs, so a query
                        // restarted in between makes these results match neither id and be
                        // dropped.
                        ProccessTransferGroupStates(transferGroupStates);
                    }
                    else if (m_transferDetailsStateQueryId == e.MessageId && transferItemStates != null)
                    {
                        // Item states are passed with the first group state, which is then raised
                        // as the group state for the details view.
                        ProccessTransferItemStates(transferItemStates, transferGroupStates[0]);
                    }
                }
            };

            if (m_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                m_dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Proccesses the transfer group states.
        /// </summary>
        /// <param name="transferGroupStates">The states.</param>
        private void ProccessTransferGroupStates(List<TransferGroupState> transferGroupStates)
        {
            // For each state one of three paths applies: a completed notification is replaced when
            // its group becomes active again, an open notification is updated or ended, and a
            // group without notification gets one if it is active and requested by the current
            // user.
            foreach (var state in transferGroupStates)
            {
                var removeNotification = false;

                NotificationData data;
                if (TryGetNotificationData(state.TransferGroupId, out data))
                {
                    if (data.IsCompleted)
                    {
                        if (state.IsActive) // Clear the notification from the manager if we have a new transfer (we already sent the latest state to the notification control).
                        {
                            m_notificationService.ClearProcess(data.NotificationToken);
                            removeNotification = true;
                        }
                    }
                    else
                    {
                        // The state replaces the earlier one from the same archive source, so the
                        // notification tracks every source of the group.
                        data.UpdateTransferState(state);
                        if (data.IsActive) // If the transfer is still active, update the NotificationService
                        {
                            UpdateNotificationProgress(data);
                        }
                        else // The transfer completed
                        {
                            // Completed is set before ending, so later final states for this group
                            // do nothing; only a new active state clears and recreates the
                            // notification.
                            data.IsCompleted = true;
                            IBackgroundProcessNotification notification = m_notificationService.GetNotification(data.NotificationToken);
                            if (notification != null)
                            {
                                // A notification that already has a result is not ended again.
                                if (!notification.Result.HasValue)
                                {
                                    // The result comes from LastTransferStatus of the state that
                                    // ended the notification, even when the group has several
                                    // sources.
                                    Result result = GetResultFromStatus(state.LastTransferStatus);
                                    m_notificationService.EndProcess(data.NotificationToken, result, new Lantedor.Epsilon.ModuleVideo.Notifications.ArchiveTransferNotification(Workspace, state.Type, data.NotificationToken, result, notification.ShowDetailedProgressCallback), true);
                                }
                            }

                            // If we are doing a restore, check if we are on monitoring mode. If not start it.
                            if (state.Type == TransferGroupType.ArchivePartialDeletion && m_currentMonitoredTransferGroupId == Guid.Empty)
                            {
                                // A finished restore-type state starts details monitoring when no
                                // group is monitored, so item states reach the service.
                                StartMonitoringTransferDetails(state.TransferGroupId);
                            }
                        }
                    }
                }
                else // The Notification is not found. it means it doesn't exist yet or for another process
                {
                    // No notification for this group exists yet, or it was dropped after the
                    // service removed it.
                    removeNotification = true;
                }

                // Reached both for a group without notification and after a completed notification
                // was cleared above, so a new transfer gets a new notification.
                if (removeNotification)
                {
                    // Add a new notification for the new transfer if it's owned by the current user and didn't finish yet.
                    if (state.Type != TransferGroupType.ArchiveConsolidation ||
                        Configurations.ArchiveTransfer.ArchiveTransferConfiguration.Default.ViewArchiveConsolidationTransfer) // Only add (consolidation) notification for configured users.
                    {
                        // Only transfers still active and requested by the logged-on user get a
                        // notification.
                        if (state.IsActive && state.RequestingUser == Proxy.CurrentUserGuid)
                        {
                            var notificationName = state.Name;
                            var notificationTypeAttribute = state.Type.GetEnumerationAttribute();

                            if (notificationTypeAttribute != null)
                            {
                                // Restore-type groups show only the localized type name; other
                                // types format the type name together with the group name.
                                if (state.Type == TransferGroupType.ArchivePartialDeletion)
                                {
                                    notificationName = TLanguage.GetString(notificationTypeAttribute.ResourceId);
                                }
                                else
                                {
                                    notificationName = string.Format(TLanguage.GetString(2090), TLanguage.GetString(notificationTypeAttribute.ResourceId), state.Name);
                                }
                            }

                            // The token returned by AddProcess keys the new notification, and
                            // OnDetailRequested opens the details dialog for it.
                            data = new NotificationData(state.TransferGroupId, m_notificationService.AddProcess(notificationName, GetImageFromTransferGroupType(state.Type), OnDetailRequested));
                            data.UpdateTransferState(state);
                            m_notifications.Add(data);

                            // If we are doing a restore, check if we are on monitoring mode. If not start it.
                            if (state.Type == TransferGroupType.ArchivePartialDeletion && m_currentMonitoredTransferGroupId == Guid.Empty)
                            {
                                StartMonitoringTransferDetails(state.TransferGroupId);
                            }
                        }
                    }
                }
            }

            // Notify changes
            if (TransferGroupsStateChanged != null && transferGroupStates.Count > 0)
            {
                // Raised once for the whole batch, and only when it holds states.
                TransferGroupsStateChanged(this, new TransferStateEventArgs(transferGroupStates));
            }
        }

        /// <summary>
        /// Proccesses the transfer item states.
        /// </summary>
        /// <param name="transferItemStates">The transfer item states.</param>
        /// <param name="transferGroupState">The transfer group state.</param>
        private void ProccessTransferItemStates(List<TransferItemState> transferItemStates, TransferGroupState transferGroupState)
        {
            // With an empty item list or no group state, no notification text changes, but the
            // events below are still raised.
            if (transferItemStates.Count > 0 && transferGroupState != null)
            {
                var transferItemState = transferItemStates[0];
                // If it is a restore, show which camera is being transferred
                NotificationData notificationData;
                if (transferGroupState.Type == TransferGroupType.ArchivePartialDeletion && TryGetNotificationData(transferItemState.TransferGroupId, out notificationData))
                {
                    var notificationMessage = "";
                    // One item with a camera name shows that camera; several items show a
                    // multi-camera text; one item without name leaves the text unchanged.
                    if (transferItemStates.Count == 1)
                    {
                        if (!String.IsNullOrEmpty(transferItemState.CameraName))
                        {
                            notificationMessage = string.Format(TLanguage.GetString(268435692), transferItemState.CameraName);
                        }
                    }
                    else
                    {
                        notificationMessage = TLanguage.GetString(268435693); // Multiple camaras restore
                    }

                    if (!string.IsNullOrEmpty(notificationMessage))
                    {
                        m_notificationService.UpdateProgress(notificationData.NotificationToken, notificationMessage);
                    }
                }
            }

            // Notify changes
            if (TransferDetailsStateChanged != null)
            {
                // Raised even for an empty item list.
                TransferDetailsStateChanged(this, new TransferStateEventArgs(transferItemStates));
            }

            if (TransferGroupsStateChanged != null && transferGroupState != null)
            {
                // The group state is wrapped in a one-element list.
                TransferGroupsStateChanged(this, new TransferStateEventArgs(new List<TransferGroupState> { transferGroupState }));
            }
        }

        /// <summary>
        /// Starts the monitoring transfer groups.
        /// </summary>
        /// <param name="isOnlyLocalActiveTransfers">True to monitoring only local transfer; else false.</param>
        private void StartMonitoringTransferGroups(bool isOnlyLocalActiveTransfers)
        {
            // A pending restart is stopped and the running query cancelled before the rebuild, so
            // at most one groups query runs.
            m_transferGroupsStateQueryTimer.Stop();

            StopMonitoringTransferGroups(true);
            m_isOnlyMonitoringLocalActiveTransfers = isOnlyLocalActiveTransfers;

            UpdateTransferGroupsStateQuery();

            // Without a running archiver no query starts and the source sets are kept, while
            // monitoring is still flagged on so entity events can start it later.
            if (m_transferGroupsStateQuery.QueryEntities.Count > 0)
            {
                m_transferGroupsStateQueryTime = DateTime.UtcNow;
                m_transferGroupsStateQueryId = Proxy.ReportManager.BeginReportQuery(m_transferGroupsStateQuery, m_queryTimeout);
                Logger.TraceDebug("Started monitoring {0} transfer groups for {1} minutes.", m_isOnlyMonitoringLocalActiveTransfers ? "active" : "all", (int)m_transferGroupsStateQuery.TotalDuration.TotalMinutes);

                // Reset the current query result sources
                m_oldQueryResultSources.Clear();
                // The set objects move to m_oldQueryResultSources and the current dictionary
                // starts empty, so the first result of each role counts as new in
                // GetTransferGroupStates.
                foreach (var queryResultSource in m_currentQueryResultSources)
                {
                    m_oldQueryResultSources.Add(queryResultSource.Key, queryResultSource.Value);
                }

                m_currentQueryResultSources.Clear();
            }

            // Set whether or not a query started.
            m_isMonitoringTransferGroups = true;
        }

        /// <summary>
        /// Starts the transfers by sending actions to server.
        /// </summary>
        /// <param name="transferActions">The transfer actions.</param>
        /// <param name="recipients">The recipients.</param>
        private void StartTransferActions(IEnumerable<StartArchiverTransferAction> transferActions, IEnumerable<Guid> recipients)
        {
            // All start actions are sent in one event transaction.
            int transaction = Proxy.EventManager.BeginEventTransaction();

            foreach (var action in transferActions)
            {
                Proxy.EventManager.AddRoutable(transaction, action);
                Logger.TraceInformation("Started archive transfer. TransferGroup: {0}.", action.TransferGroupId);
            }

            Proxy.EventManager.EndEventTransaction(transaction);

            // Uses the public overload, so after starting transfers the groups query watches all
            // transfers, not only active ones.
            StartMonitoringTransferGroups();
            CheckForOfflineRecipient(recipients);
        }

        /// <summary>
        /// Stops the transfers.
        /// </summary>
        /// <param name="transferActions">The transfer actions.</param>
        /// <param name="recipients">The recipients.</param>
        private void StopTransferActions(IEnumerable<StopArchiverTransferAction> transferActions, IEnumerable<Guid> recipients)
        {
            // All stop actions are sent in one event transaction.
            int transaction = Proxy.EventManager.BeginEventTransaction();

            foreach (var action in transferActions)
            {
                Proxy.EventManager.AddRoutable(transaction, action);
                Logger.TraceInformation("Stopped archive transfer. TransferGroup: {0}.", action.TransferGroupId);
            }

            Proxy.EventManager.EndEventTransaction(transaction);

            CheckForOfflineRecipient(recipients);
        }

        /// <summary>
        /// Stops monitoring transfer groups.
        /// </summary>
        /// <param name="isStoppingActiveTransfers">True to stop only active local transfer; else false to stop all active transfers.</param>
        private void StopMonitoringTransferGroups(bool isStoppingActiveTransfers)
        {
            // True cancels the groups query; false restarts it in active-only mode through
            // StartMonitoringTransferGroups, which itself first calls this method with true.
            if (isStoppingActiveTransfers)
            {
                if (m_transferGroupsStateQueryId > -1)
                {
                    Proxy.ReportManager.CancelQuery(m_transferGroupsStateQueryId);
                    m_transferGroupsStateQueryId = -1;
                    Logger.TraceDebug("Stopped monitoring transfer groups.");
                }

                m_isMonitoringTransferGroups = false;
            }
            else
            {
                StartMonitoringTransferGroups(true);
            }
        }

        /// <summary>
        /// Subscribes the EntityManager events.
        /// </summary>
        private void SubscribeEntityManager()
        {
            // Each subscription needs a proxy and is skipped when already done.
            if (Proxy != null && !m_isEntityManagerSubscribed)
            {
                Proxy.EntityManager.EntityAdded += OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved += OnProxyEntityRemoved;
                Proxy.EntityManager.EntityInvalidated += OnProxyEntityInvalidated;
                m_isEntityManagerSubscribed = true;
            }
        }

        /// <summary>
        /// Subscribes the NotificationService events.
        /// </summary>
        private void SubscribeNotificationService()
        {
            // Without a notification service no removal events arrive, and notification entries
            // are only cleared at logoff.
            if (m_notificationService != null)
            {
                m_notificationService.CollectionChanged += OnNotificationServiceCollectionChanged;
            }
        }

        /// <summary>
        /// Subscribes the proxy events.
        /// </summary>
        private void SubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggingOff += OnProxyLoggingOff;
                Proxy.LoggedOn += OnProxyLoggedOn;
            }
        }

        /// <summary>
        /// Subscribes the ReportManager events.
        /// </summary>
        private void SubscribeReportManager()
        {
            if (Proxy != null && !m_isReportManagerSubscribed)
            {
                Proxy.ReportManager.QueryResultReceived += OnProxyReportQueryResultReceived;
                Proxy.ReportManager.QueryCompleted += OnProxyReportQueryCompleted;
                m_isReportManagerSubscribed = true;
            }
        }

        /// <summary>
        /// Tries to get the notification data of a transfer group.
        /// </summary>
        /// <param name="transferGroupId">The transfer group identifier.</param>
        /// <param name="token">The token found.</param>
        /// <returns><c>true</c> if <paramref name="token" /> was found; <c>false</c> otherwise.</returns>
        private bool TryGetNotificationData(Guid transferGroupId, out NotificationData token)
        {
            // Returns the first notification for the group found in a snapshot copy; token stays
            // null when none matches.
            token = null;

            // Make a safe copy of the collection in case another thread adds/removes a NotificationData
            var notifications = m_notifications.ToList();
            foreach (var notification in notifications)
            {
                if (transferGroupId == notification.TransferGroupId)
                {
                    token = notification;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unsubscribes the EntityManager events.
        /// </summary>
        private void UnsubscribeEntityManager()
        {
            // Only handlers attached by SubscribeEntityManager are removed, as tracked by its
            // flag.
            if (Proxy != null && m_isEntityManagerSubscribed)
            {
                Proxy.EntityManager.EntityAdded -= OnProxyEntityAdded;
                Proxy.EntityManager.EntityRemoved -= OnProxyEntityRemoved;
                Proxy.EntityManager.EntityInvalidated -= OnProxyEntityInvalidated;
                m_isEntityManagerSubscribed = false;
            }
        }

        /// <summary>
        /// Unsubscribes the NotificationService events.
        /// </summary>
        private void UnsubscribeNotificationService()
        {
            if (m_notificationService != null)
            {
                m_notificationService.CollectionChanged -= OnNotificationServiceCollectionChanged;
            }
        }

        /// <summary>
        /// Unsubscribes the proxy events.
        /// </summary>
        private void UnsubscribeProxy()
        {
            if (Proxy != null)
            {
                Proxy.LoggingOff -= OnProxyLoggingOff;
                Proxy.LoggedOn -= OnProxyLoggedOn;
            }
        }

        /// <summary>
        /// Unsubscribes the ReportManager events.
        /// </summary>
        private void UnsubscribeReportManager()
        {
            if (Proxy != null && m_isReportManagerSubscribed)
            {
                Proxy.ReportManager.QueryResultReceived -= OnProxyReportQueryResultReceived;
                Proxy.ReportManager.QueryCompleted -= OnProxyReportQueryCompleted;
                m_isReportManagerSubscribed = false;
            }
        }

        /// <summary>
        /// Updates the notification progress based on all <see cref="TransferState" />.
        /// </summary>
        /// <param name="notificationData">The notification.</param>
        private void UpdateNotificationProgress(NotificationData notificationData)
        {
            // Shows the slowest source: the minimum progress over all states, starting from 100.
            // Example: states at 40 and 75 give 40; an empty list reports 100.
            double progress = 100;
            foreach (var state in notificationData.TransferStates)
            {
                if (state.Progress < progress)
                {
                    progress = state.Progress;
                }
            }

            m_notificationService.UpdateProgress(notificationData.NotificationToken, progress);
        }

        /// <summary>
        /// Updates the stopped archiver transfer group states.
        /// </summary>
        /// <param name="archiverId">The archiver ID that stopped.</param>
        private void UpdateStoppedArchiverTransferGroupStates(Guid archiverId)
        {
            // Collects the states reported by the stopped role for every group it owns, then marks
            // the active ones failed with full progress and zero bitrate.
            var archiverTransferGroupStates = new List<TransferGroupState>();

            var tgIds = new List<Guid>();
            foreach (var tgId in m_transferGroupIds)
            {
                // Ownership is recomputed for every known group, using cached states for groups
                // whose entity no longer resolves.
                if (GetTransferGroupOwnersRoles(tgId).Contains(archiverId))
                {
                    tgIds.Add(tgId);
                }
            }

            if (tgIds.Count > 0)
            {
                foreach (var tgId in tgIds)
                {
                    List<TransferGroupState> tgStates;
                    if (m_currentTransferGroupStates.TryGetValue(tgId, out tgStates))
                    {
                        foreach (var tgState in tgStates)
                        {
                            // Only states whose RoleId is this archiver are taken, so states
                            // reported by other owners of the same group stay as they are.
                            if (tgState.RoleId.Equals(archiverId))
                            {
                                archiverTransferGroupStates.Add(tgState);
                            }
                        }
                    }
                }
            }

            var statesToUpdate = new List<TransferGroupState>();
            foreach (var archiverTgState in archiverTransferGroupStates)
            {
                // Example: with one Transferring and one Success state reported by this archiver,
                // only the first is set to Failed.
                if (archiverTgState.IsActive)
                {
                    // The cached state objects are changed in place, so the next result for that
                    // source overwrites these values.
                    archiverTgState.Status = (int)TransferStateStatus.Failed;
                    archiverTgState.Progress = 100;
                    archiverTgState.Bitrate = 0;
                    statesToUpdate.Add(archiverTgState);
                }
            }

            // ProccessTransferGroupStates ends any open notification for these groups, taking the
            // result from their LastTransferStatus.
            System.Action action = () =>
            {
                ProccessTransferGroupStates(statesToUpdate);

                // Notify changes
                if (statesToUpdate.Count > 0 && TransferGroupsStateChanged != null)
                {
                    TransferGroupsStateChanged(this, new TransferStateEventArgs(statesToUpdate));
                }
            };

            if (m_dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                m_dispatcher.BeginInvoke(action);
            }
        }

        /// <summary>
        /// Updates the transfer group states when an archiver role is invalidated.
        /// e.g. When the DVR is moved, the states reported by its auxiliary archivers must be removed.
        /// </summary>
        /// <param name="archiverRoleId">The archiver role identifier.</param>
        private void UpdateInvalidatedArchiverTransferGroupStates(Guid archiverRoleId)
        {
            // Without subscribers nothing is computed.
            if (TransferGroupsStateChanged != null)
            {
                // Selects the cached transfer and consolidation states reported by this role.
                var stateList = m_currentTransferGroupStates.Values
                    .SelectMany(tgsList => tgsList.Where(tgs => tgs.RoleId.Equals(archiverRoleId)
                    && (tgs.Type == TransferGroupType.ArchiveConsolidation || tgs.Type == TransferGroupType.ArchiveTransfer)))
                    .ToList();

                if (stateList.Any())
                {
                    var archiverRole = Proxy.EntityManager.GetEntity<IBORole>(archiverRoleId);
                    var specificXml = XmlArchiverRole.Deserialize(archiverRole?.SpecificXml);
                    Guid? primaryArchiverId = specificXml?.PrimaryArchiverId;

                    // A role without a readable primary archiver id causes no cleanup; otherwise
                    // states whose archive source is not that primary archiver are raised with
                    // RemoveAttachedStates set.
                    if (primaryArchiverId != null)
                    {
                        var transferGroupStatesToClean = stateList.Where(tgs => !primaryArchiverId.Equals(tgs.ArchiveSourceId)).ToList();
                        if (transferGroupStatesToClean.Any())
                        {
                            System.Action action = () =>
                            {
                                TransferGroupsStateChanged(this, new TransferStateEventArgs(transferGroupStatesToClean) { RemoveAttachedStates = true });
                            };

                            if (m_dispatcher.CheckAccess())
                            {
                                action();
                            }
                            else
                            {
                                m_dispatcher.BeginInvoke(action);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the transfer details state query.
        /// </summary>
        private void UpdateTransferDetailsStateQuery()
        {
            // Rebuilt from scratch for the monitored group on every start, so roles that stopped
            // or were removed drop out.
            m_transferDetailsStateQuery.QueryEntities.Clear();

            m_transferDetailsStateQuery.TransferGroupIds.Clear();
            m_transferDetailsStateQuery.TransferGroupIds.Add(m_currentMonitoredTransferGroupId);

            foreach (var roleId in GetTransferGroupOwnersRoles(m_currentMonitoredTransferGroupId))
            {
                IBORole role = Proxy.EntityManager.GetEntity<IBORole>(roleId);

                // Only running owner roles can be queried.
                if (role != null && role.Running)
                {
                    var isNeeded = true;

                    var transferGroup = Proxy.EntityManager.GetEntity<IBOTransferGroup>(m_currentMonitoredTransferGroupId);
                    if (transferGroup != null)
                    {
                        // If  ArchiveConsolidation, only need the archiver DVR
                        if (transferGroup.TransferGroupType == TransferGroupType.ArchiveConsolidation // Can be 1 of the aux archivers of the DVR.
                            || transferGroup.TransferGroupType == TransferGroupType.ArchiveTransfer // Can be 1 of the aux archivers of the DVR.
                            || transferGroup.TransferGroupType == TransferGroupType.SystemFileDisplay // Only need the archiver
                            )
                        {
                            // For consolidation, transfer and display groups a role counts only if
                            // its SpecificXml names a primary archiver whose agent is running; for
                            // other group types the running role is enough.
                            var specificXml = XmlArchiverRole.Deserialize(role.SpecificXml);
                            Guid? primaryArchiverId = specificXml?.PrimaryArchiverId;
                            // A role with no readable primary archiver id is not needed.
                            isNeeded = primaryArchiverId != null && (Proxy.EntityManager.GetEntity<IBOArchiverAgent>((Guid)primaryArchiverId)?.Running ?? false);
                        }
                    }

                    if (isNeeded)
                    {
                        m_transferDetailsStateQuery.QueryEntities.Add(roleId, new ReportQueryBase.ReportQueryData(roleId, EntityType.Role));
                    }
                }
            }
        }

        /// <summary>
        /// Updates the transfer groups state query.
        /// </summary>
        private void UpdateTransferGroupsStateQuery()
        {
            // Rebuilt from the known archiver ids on every start, with TransferGroupIds left
            // empty.
            m_transferGroupsStateQuery.QueryEntities.Clear();
            m_transferGroupsStateQuery.OnlyActiveTransfers = m_isOnlyMonitoringLocalActiveTransfers;

            var queryEntities = new HashSet<Guid>();

            m_transferGroupsStateQuery.TransferGroupIds.Clear();
            queryEntities = new HashSet<Guid>(m_archiverIds);
            // The Running flag of every archiver is prefetched in one call before the per-entity
            // checks below read it.
            DatastoreProxyPrefetchExtensions.PrefetchEntitiesStandard(Proxy, queryEntities, ValidFlags.Running);

            foreach (var entityGuid in queryEntities)
            {
                var entity = Proxy.EntityManager.GetEntity<IBOEntity>(entityGuid);
                // Only running archiver roles become query entities; when none qualifies,
                // StartMonitoringTransferGroups starts no query.
                if (entity != null && entity.Running)
                {
                    m_transferGroupsStateQuery.QueryEntities.Add(entityGuid, new ReportQueryBase.ReportQueryData(entityGuid, EntityType.Role));
                }
            }
        }

        #endregion
    }
}
