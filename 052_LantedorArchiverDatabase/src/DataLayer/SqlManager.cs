using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using Microsoft.Ccr.Core;
using Microsoft.Ccr.Core.Arbiters;
using Microsoft.Ccr.Core.Scheduling;

using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;

using Lantedor.Concurrency.Messages;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.Archiver.Database.Management;

using Lantedor.ServiceModel.Publishing;

using Lantedor.Sentinel.Resources;

using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

using Lantedor.Concurrency;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// This class embeds an archiver database and provides a queue to receive
    /// some messages and send back some events.
    /// </summary>
    public partial class SqlManager : SessionActivity,
                              ISqlManager,
                              IArchiverDatabaseContainer
    {
        #region Events -------------------------------------------------------
        /// <summary>
        /// Event raised when the database layer detects an available disk space.
        /// </summary>
        public event EventHandler<Lantedor.Data.AvailableDiskSpaceEventArgs> AvailableDiskSpace;

        /// <summary>
        /// Event raised when a notification is received from the database layer.
        /// </summary>
        public event EventHandler<Lantedor.RoleManagement.Utilities.DatabaseManagement.DatabaseNotificationEventArgs> DatabaseNotificationReceived;

        /// <summary>
        /// Event raised when the database state has changed.
        /// </summary>
        public event EventHandler<Lantedor.DatabaseManagement.DatabaseStateEventArgs> DatabaseStateChanged;

        /// <summary>
        /// Event raised by the database layer for usage information.
        /// </summary>
        public event EventHandler<Lantedor.Data.DatabaseUsageEventArgs> DatabaseUsage;

        /// <summary>
        /// Event raised when dropping the current database.
        /// </summary>
        public event VoidDelegate DroppingCurrentDatabase;

        /// <summary>
        /// Event raised when some unique source are not used for a long time,
        /// and they could be suggested to be deleted.
        /// </summary>
        public event EventHandler<UniqueSourcesUnusedEventArgs> UniqueSourcesUnused;
        #endregion

        private readonly object m_disposingLock = new object();

        #region Members ------------------------------------------------------
        /// <summary>
        /// Counts, per source, how many searches in a row found the source unused.
        /// </summary>
        private Dictionary<UniqueSource, int> m_consecutiveTimesSourceUnused = new Dictionary<UniqueSource, int>();

        /// <summary>
        /// Enables periodic cleanup of event in the database.
        /// </summary>
        private readonly bool m_enablePeriodicCleanupEvents;

        /// <summary>
        /// Contains an instance of ArchiverDatabase
        /// providing methods to drive the archive database.
        /// </summary>
        private ArchiverDatabase m_archiverDatabase;

        private ArchiverDatabaseLayer m_archiverDatabaseLayer;

        private ArchiverDatabaseStateMachine m_archiverDatabaseStateMachine;

        private IDatabaseConfiguration m_databaseConfiguration;

        /// <summary>
        /// Gets a value indicating whether the database manager is connected to the database.
        /// </summary>
        private bool m_databaseConnected;

        private Port<Action> m_databaselayerPort;

        /// <summary>
        /// Port for exclusive access to the source
        /// </summary>
        private Port<EmptyValue> m_exclusiveSourcePort;

        /// <summary>
        /// Port for initializing.
        /// </summary>
        private Port<EmptyValue> m_initializePort;

        /// <summary>
        /// Gets or sets a value indicating whether the connection with
        /// the database is lost
        /// </summary>
        private bool m_isDBConnectionLost;

        private bool m_isDisposed;

        /// <summary>
        /// Contains queries not executed because they need the sql server.
        /// </summary>
        private PendingQueries m_pendingQueries;

        private IRetentionPeriodConfigProvider m_retentionPeriodConfigProvider;

        /// <summary>
        /// Provides the service domain the embedded database belongs to.
        /// </summary>
        private ServiceDomain m_serviceDomain;

        /// <summary>
        /// Port on which callbacks from other classes (such as ArchiverDatabase)
        /// are posted to take advantage of CCR synchronicity handling and thread-safety.
        /// </summary>
        private Port<IAsyncResult> m_sqlCallbackPort;

        /// <summary>
        /// Keep a trace about the last reconnection notification date.
        /// </summary>
        private Stopwatch m_stopWatch = new Stopwatch();

        private Port<DateTime> m_timerArchiverEventsPort;

        /// <summary>
        /// Time interval to check the delete tables.
        /// </summary>
        private TimeSpan m_timerArchiverEventsSpan;

        private Port<DateTime> m_timerFindUnusedSourcesPort;

        /// <summary>
        /// Time interval to find unused sources.
        /// </summary>
        private TimeSpan m_timerFindUnusedSourcesSpan;

        /// <summary>
        /// Port for the protection status thread
        /// </summary>
        private Port<DateTime> m_timerProtectionStatusPort;

        /// <summary>
        /// Time interval to check the protection status change.
        /// </summary>
        private TimeSpan m_timerProtectionStatusSpan;

        private Port<DateTime> m_timerWaitForDBReconnectionPort;

        /// <summary>
        /// An amount of time representing the time to wait after a lost database
        /// connection before change role health to error.
        /// </summary>
        private TimeSpan m_timerWaitForDBReconnectionSpan;

        /// <summary>
        /// Gets or sets a value indicating whether a callback is being waited.
        /// </summary>
        private bool m_waitingSqlCallback;

        /// <summary>
        /// The amount of time to consider a file video is protected.
        /// Minimum is one day.
        /// </summary>
        protected TimeSpan VideoUnprotectionDelayInMinute = TimeSpan.FromDays(1);
        #endregion

        #region Properties ---------------------------------------------------
        /// <summary>
        /// Gets the archiver database object that allows this class
        /// to query for information, and can be accessed by this class subclasses.
        /// </summary>
        public ArchiverDatabase ArchiverDatabase
        {
            get
            {
                return m_archiverDatabase;
            }
        }

        /// <summary>
        /// String use by the ADO.NET to connect to the database.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                // Properties that read the state machine return null, -1 or "<null>" before
                // CreateDatabaseLayer has built it.
                if (StateMachine == null)
                {
                    return null;
                }

                return StateMachine.ConnectionString;
            }
        }

        /// <summary>
        /// Gets the current state name of the database.
        /// </summary>
        public string CurrentDatabaseState
        {
            get
            {
                if (StateMachine == null)
                {
                    return "<null>";
                }

                return StateMachine.CurrentState.ToString();
            }
        }

        /// <summary>
        /// Gets the current version of the database.
        /// </summary>
        public int CurrentDatabaseVersion
        {
            get
            {
                if (StateMachine == null)
                {
                    return -1;
                }

                return StateMachine.CurrentVersion;
            }
        }

        /// <summary>
        /// Gets the name of the database.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                if (StateMachine == null)
                {
                    return null;
                }

                return StateMachine.DatabaseName;
            }
        }

        /// <summary>
        /// Port on which events sent by the SqlManager are posted
        /// </summary>
        public Port<Lantedor.Archiver.Database.DataLayer.Events.SqlManagerEvent> EventPort { get; protected set; }

        /// <summary>
        /// Gets the excepted version of the database.
        /// </summary>
        public int ExpectedDatabaseVersion
        {
            get
            {
                if (StateMachine == null)
                {
                    return -1;
                }

                return StateMachine.ExpectedVersion;
            }
        }

        /// <summary>
        /// Get the value whether the Local archiver is the aux archiver
        /// </summary>
        public bool IsAuxArchiverDBManager
        {
            get;
            private set;
        }

        /// <summary>
        /// Port on which message that represent a command are received
        /// </summary>
        public Port<Lantedor.Archiver.Database.DataLayer.Messages.SqlManagerMessage> MessagePort { get; protected set; }

        /// <summary>
        /// Port on which read-only queries are posted (Select statements only)
        /// </summary>
        public Port<Lantedor.Archiver.Database.DataLayer.Queries.SqlQuery> QueryReadPort { get; protected set; }

        /// <summary>
        /// Port on which queries that alters the database status are posted (Insert, Update, Delete, Call)
        /// </summary>
        public Port<SqlQuery> QueryWritePort { get; protected set; }

        /// <summary>
        /// Name of the target server
        /// </summary>
        public string ServerName
        {
            get
            {
                if (StateMachine == null)
                {
                    return null;
                }

                return StateMachine.ServerName;
            }
        }

        public TimeSpan MaxFileLength
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the GUID of the archiver used by the archiver database.
        /// </summary>
        protected Guid ArchiverGuid
        {
            get;
            private set;
        }

        protected IDatabaseConfiguration DatabaseConfiguration
        {
            get
            {
                return m_databaseConfiguration;
            }
        }

        protected ArchiverDatabaseLayer DatabaseLayer
        {
            get
            {
                return m_archiverDatabaseLayer;
            }
        }

        /// <summary>
        /// Gets the name of the managed role.
        /// </summary>
        protected string RoleName
        {
            get;
            private set;
        }

        protected ArchiverDatabaseStateMachine StateMachine
        {
            get
            {
                return m_archiverDatabaseStateMachine;
            }
        }
        #endregion

        #region Constructors -------------------------------------------------
        protected SqlManager(Guid roleGuid, string roleName, ServiceDomain serviceDomain, DispatcherQueue queue, bool isAuxArc)
            : base("SqlManager", "SqlManager", queue)
        {
            m_archiverDatabase = new ArchiverDatabase(roleGuid);

            ArchiverGuid = roleGuid;
            RoleName = roleName;
            m_serviceDomain = serviceDomain;
            IsAuxArchiverDBManager = isAuxArc;
            // Periodic protection-status and event cleanup timers are armed only for the aux
            // archiver, so these checks run on one manager and not on every archiver sharing the
            // data.
            m_enablePeriodicCleanupEvents = isAuxArc;

            QueryReadPort = new Port<SqlQuery>();
            QueryWritePort = new Port<SqlQuery>();
            EventPort = new Port<Lantedor.Archiver.Database.DataLayer.Events.SqlManagerEvent>();
            MessagePort = new Port<Lantedor.Archiver.Database.DataLayer.Messages.SqlManagerMessage>();

            m_timerProtectionStatusPort = new Port<DateTime>();
            m_timerProtectionStatusSpan = new TimeSpan(0, 5, 0);

            m_timerArchiverEventsPort = new Port<DateTime>();
            m_timerArchiverEventsSpan = new TimeSpan(0, 30, 0);

            m_timerFindUnusedSourcesPort = new Port<DateTime>();
            m_timerFindUnusedSourcesSpan = TimeSpan.FromMinutes(30);

            m_exclusiveSourcePort = new Port<EmptyValue>();
            // The exclusive-source port starts with exactly one token so that it acts as a lock: a
            // receiver must take the token to work on sources and post it back when done. Posting
            // a second token here would let two receivers run at once.
            m_exclusiveSourcePort.Post(EmptyValue.SharedInstance);

            m_initializePort = new Port<EmptyValue>();

            m_databaselayerPort = new Port<Action>();

            m_sqlCallbackPort = new Port<IAsyncResult>();

            m_pendingQueries = new PendingQueries();
            // An integrity check is queued before any connection exists; it is popped by
            // CheckPendingQueries only after the first Connected state, so it runs once the
            // database is reachable rather than failing at startup.
            m_pendingQueries.Add(new InitialIntegrityCheckQuery());

            m_timerWaitForDBReconnectionPort = new Port<DateTime>();
            // Ten seconds of grace before a disconnection is reported as a database loss.
            m_timerWaitForDBReconnectionSpan = new TimeSpan(0, 0, 0, 10);

            // Default maximum length of a video file, 20 minutes.
            MaxFileLength = TimeSpan.FromMinutes(20);
        }
        #endregion

        #region Methods ------------------------------------------------------

        #region Disposal Methods
        /// <summary>
        /// Dispose the resources used by the sql manager.
        /// </summary>
        /// <param name="isDisposing">Value indicating if the dispose is called explicitly.</param>
        protected override void Dispose(bool isDisposing)
        {
            // The lock and the m_isDisposed flag make a second or concurrent Dispose skip the
            // release of resources; base.Dispose is still called every time.
            lock (m_disposingLock)
            {
                if (!m_isDisposed)
                {
                    if (isDisposing)
                    {
                        // release managed resources
                        m_timerProtectionStatusPort = null;
                        m_timerArchiverEventsPort = null;
                        m_timerFindUnusedSourcesPort = null;

                        if (QueryReadPort != null)
                        {
                            QueryReadPort.Clear();
                        }

                        if (QueryWritePort != null)
                        {
                            QueryWritePort.Clear();
                        }

                        if (m_archiverDatabaseStateMachine != null)
                        {
                            // Handlers are removed before disposing so that no state change raised
                            // during teardown reaches this manager.
                            m_archiverDatabaseStateMachine.DatabaseStateChanged -= OnDatabaseStateChanged;
                            m_archiverDatabaseStateMachine.DroppingCurrentDatabase -= OnDroppingCurrentDatabase;
                            m_archiverDatabaseStateMachine.Logger.Dispose();

                            m_archiverDatabaseStateMachine.Dispose();
                        }

                        if (m_archiverDatabaseLayer != null)
                        {
                            m_archiverDatabaseLayer.DatabaseNotificationReceived -= OnArchiverDatabaseLayerNotificationRaised;
                            m_archiverDatabaseLayer.DatabaseUsage -= OnArchiverDatabaseLayerDatabaseUsageRaised;
                            m_archiverDatabaseLayer.AvailableDiskSpace -= OnArchiverDatabaseLayerAvailableDiskSpaceRaised;

                            // We need to dispose the DatabaseLayer to make sure Data Servers are disconnected at the end.
                            m_archiverDatabaseLayer.Dispose();
                        }

                        if (m_archiverDatabase != null)
                        {
                            m_archiverDatabase.Dispose();
                        }
                    }

                    m_isDisposed = true;
                }

                base.Dispose(isDisposing);
            }
        }
        #endregion

        #region Archiver database layer callback Methods
        private void OnArchiverDatabaseLayerAvailableDiskSpaceRaised(object sender, Lantedor.Data.AvailableDiskSpaceEventArgs eventArgs)
        {
            // The handler is copied to a local so that an unsubscribe on another thread between
            // the null check and the call cannot cause a null invocation.
            EventHandler<Lantedor.Data.AvailableDiskSpaceEventArgs> availableDiskSpaceEvent = AvailableDiskSpace;
            if (availableDiskSpaceEvent != null)
            {
                availableDiskSpaceEvent(this, eventArgs);
            }

            // Switching to the thread of the Archiver controller for property change notification dispatching
            m_databaselayerPort.Post(new Action(() =>
            {
                string message = string.Format(
                    TLanguage.GetString(7553),
                    eventArgs.DiskName,
                    eventArgs.DataServer,
                    eventArgs.AvailableDiskSpace);
                Logger.TraceWarning(message);
                EmailLogger.Instance.TraceWarning(message);
            }));
        }

        private void OnArchiverDatabaseLayerDatabaseUsageRaised(object sender, Lantedor.Data.DatabaseUsageEventArgs eventArgs)
        {
            EventHandler<Lantedor.Data.DatabaseUsageEventArgs> databaseUsageEvent = DatabaseUsage;
            if (databaseUsageEvent != null)
            {
                databaseUsageEvent(this, eventArgs);
            }

            // Switching to the thread of the Archiver controller for property change notification dispatching
            m_databaselayerPort.Post(new Action(() =>
            {
                string message = string.Format(
                    TLanguage.GetString(3497),
                    eventArgs.DatabaseName,
                    eventArgs.DataServer,
                    eventArgs.DatabaseUsage
                    );
                Logger.TraceWarning(message);
                EmailLogger.Instance.TraceWarning(message);
            }));
        }

        private void OnArchiverDatabaseLayerNotificationRaised(object sender, Lantedor.RoleManagement.Utilities.DatabaseManagement.DatabaseNotificationEventArgs eventArgs)
        {
            EventHandler<Lantedor.RoleManagement.Utilities.DatabaseManagement.DatabaseNotificationEventArgs> databaseNotificationPropagate = DatabaseNotificationReceived;
            if (databaseNotificationPropagate != null)
            {
                databaseNotificationPropagate(this, eventArgs);
            }
        }
        #endregion

        #region Database State Change Methods
        protected virtual void OnDatabaseConnected()
        {
            Logger.TraceInformation("SqlManager: database connected");

            // Reload any cached informations
            if (m_archiverDatabase != null)
            {
                m_archiverDatabase.Dispose();
            }

            // The previous ArchiverDatabase is disposed and replaced on every connect so that no
            // cached information from before the disconnection survives; anything holding the old
            // instance from the ArchiverDatabase property now refers to a disposed object.
            m_archiverDatabase = new ArchiverDatabase(ArchiverGuid);
            m_archiverDatabase.Connect(
                m_databaseConfiguration.DatabaseInstance,
                m_databaseConfiguration.DatabaseName,
                m_databaseConfiguration.DatabaseUser,
                m_databaseConfiguration.DatabasePassword);

            // Recovery is reported only when the wait-for-reconnection timer already declared the
            // connection lost. A short drop that reconnects within the ten-second wait sends the
            // ordinary connected message instead, so listeners never see a recovery without a
            // prior loss.
            if (!m_databaseConnected && m_isDBConnectionLost)
            {
                // The database has been disconnected before, but is now reconnected
                EventPort.Post(new Lantedor.Archiver.Database.DataLayer.Events.DatabaseRecoveredEvent(m_databaseConfiguration.DatabaseInstance, m_databaseConfiguration.DatabaseName));
            }
            else
            {
                // The connected event has to be sent whenever the database modifier is connected.
                MessagePort.Post(new Lantedor.Archiver.Database.DataLayer.Messages.ConnectedDatabaseMessage());
            }

            // Both flags are updated only after the event is chosen, because the choice above
            // reads their values from before this connection.
            m_isDBConnectionLost = false;
            m_databaseConnected = true;
        }

        protected virtual void OnDatabaseLayerChanged()
        {
            // Stub method for subclasses to be able to do some actions when a database layer change.
        }

        protected virtual void OnDatabaseStateChanged(object sender, Lantedor.DatabaseManagement.DatabaseStateEventArgs e)
        {
            EventHandler<Lantedor.DatabaseManagement.DatabaseStateEventArgs> evtDatabaseStateChanged = DatabaseStateChanged;
            if (evtDatabaseStateChanged != null)
            {
                evtDatabaseStateChanged(this, e);
            }

            // Switching to the thread of the Archiver controller for global notification dispatching
            m_databaselayerPort.Post(new Action(() =>
            {
                Lantedor.Synergis.Routables.Notifications.DatabaseState state = e.State;
                Lantedor.Synergis.Routables.Notifications.TransitionReason transitionReason = e.TransitionReason;

                switch (state)
                {
                    case Lantedor.Synergis.Routables.Notifications.DatabaseState.Connected:
                        OnDatabaseConnected();
                        // Pending queries are checked only after OnDatabaseConnected has set
                        // m_databaseConnected, because CheckPendingQueries does nothing while it
                        // is false.
                        CheckPendingQueries();
                        break;
                    case Lantedor.Synergis.Routables.Notifications.DatabaseState.Disconnected:
                        if (transitionReason == Lantedor.Synergis.Routables.Notifications.TransitionReason.Shutdown)
                        {
                            // Shutting down means delete the Database layer
                            OnDatabaseShutdown();
                        }
                        else if (transitionReason != Lantedor.Synergis.Routables.Notifications.TransitionReason.CreatingNewDatabase)
                        {
                            OnDatabaseDisconnected();
                        }
                        break;
                    case Lantedor.Synergis.Routables.Notifications.DatabaseState.Created:
                    case Lantedor.Synergis.Routables.Notifications.DatabaseState.Migrated:
                        if (m_archiverDatabaseStateMachine.DatabaseName.Equals(m_databaseConfiguration.DatabaseName) && m_archiverDatabaseStateMachine.ServerName.Equals(m_databaseConfiguration.DatabaseInstance))
                        {
                            Logger.TraceInformation("SqlManager: creating database "
                                + m_databaseConfiguration.DatabaseInstance + " - "
                                + m_databaseConfiguration.DatabaseName);
                        }
                        break;
                }
            }));
        }
        #endregion

        #region Concurrency Methods
        protected override ReceiverTask[] CreateConcurrentReceiversList()
        {
            List<ReceiverTask> tasks = new List<ReceiverTask>(base.CreateConcurrentReceiversList());
            tasks.AddRange(ReadReceivers());
            return tasks.ToArray();
        }

        protected override void OnActivityStarting()
        {
            Logger.TraceInformation("SqlManager: SqlManager starting");

            m_initializePort.Post(EmptyValue.SharedInstance);

            // Set time triggers on this alive object only.
            if (m_enablePeriodicCleanupEvents)
            {
                // These timers fire once per enqueue; the span is 5 minutes for protection status
                // and 30 minutes for archiver events.
                Queue.EnqueueTimer(m_timerProtectionStatusSpan, m_timerProtectionStatusPort);
                Queue.EnqueueTimer(m_timerArchiverEventsSpan, m_timerArchiverEventsPort);
            }

            // A zero delay makes the first unused-source search run right after startup instead of
            // after the 30-minute interval.
            Queue.EnqueueTimer(TimeSpan.Zero, m_timerFindUnusedSourcesPort);
        }

        protected IEnumerator<ITask> OnInitialize(EmptyValue value)
        {
            Logger.TraceInformation("SqlManager: SqlManager initializing");

            var archiverDatabaseLayerInitialized = new Port<EmptyValue>();

            m_databaseConnected = false;

            CreateDatabaseLayer();

            if (m_archiverDatabaseLayer != null)
            {
                // Starting the database layer may block on the server, so it runs on a pool
                // thread; the iterator waits on the port below and resumes only when Start has
                // returned. If no layer was created, nothing is posted and initialization never
                // finishes.
                ThreadPool.QueueUserWorkItem((x) =>
                {
                    m_archiverDatabaseLayer.Start(m_databaseConfiguration);

                    archiverDatabaseLayerInitialized.Post(EmptyValue.SharedInstance);
                });
            }

            yield return archiverDatabaseLayerInitialized.Receive();
        }

        protected void OnTimerWaitForDBReconnection(DateTime dateTime)
        {
            // A reconnection during the wait sets m_databaseConnected back to true, which cancels
            // the loss report here.
            if (!m_databaseConnected)
            {
                Logger.TraceInformation("SqlManager: Database not reconnected after {0} seconds", m_timerWaitForDBReconnectionSpan.TotalSeconds);

                m_isDBConnectionLost = true;
                EventPort.Post(new Lantedor.Archiver.Database.DataLayer.Events.DatabaseLostEvent(m_databaseConfiguration.DatabaseInstance, m_databaseConfiguration.DatabaseName));
            }
        }

        private void OnDatabaseDisconnected()
        {
            // The guard makes repeated disconnect notifications harmless: only the first one after
            // a connection arms the reconnection timer.
            if (m_databaseConnected)
            {
                Logger.TraceWarning("database disconnected");

                m_databaseConnected = false;
                // The lost event is not sent right away: the timer gives the database ten seconds
                // to come back, and OnTimerWaitForDBReconnection posts the loss only if
                // m_databaseConnected is still false then.
                Queue.EnqueueTimer(m_timerWaitForDBReconnectionSpan, m_timerWaitForDBReconnectionPort);
            }
        }

        private void OnDatabaseShutdown()
        {
            // A failure during shutdown is logged and swallowed; if it happens before
            // CreateDatabaseLayer, the manager is left without a fresh database layer.
            try
            {
                m_databaseConnected = false;
                // The role database is unregistered before the handlers are removed and the layer
                // is disposed, so the layer is still usable for this call.
                m_archiverDatabaseLayer.UnRegisterRoleDatabase();

                m_archiverDatabaseStateMachine.DatabaseStateChanged -= OnDatabaseStateChanged;
                m_archiverDatabaseStateMachine.DroppingCurrentDatabase -= OnDroppingCurrentDatabase;
                m_archiverDatabaseStateMachine.Logger.Dispose();
                m_archiverDatabaseStateMachine.Dispose();

                m_archiverDatabaseLayer.DatabaseNotificationReceived -= OnArchiverDatabaseLayerNotificationRaised;
                m_archiverDatabaseLayer.DatabaseUsage -= OnArchiverDatabaseLayerDatabaseUsageRaised;
                m_archiverDatabaseLayer.AvailableDiskSpace -= OnArchiverDatabaseLayerAvailableDiskSpaceRaised;

                m_archiverDatabaseLayer.Dispose();

                // A new database layer is created right away so that the manager can connect again
                // after a shutdown without being restarted.
                CreateDatabaseLayer();
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex, "Error shutting down database.");
            }
        }

        private void OnDroppingCurrentDatabase()
        {
            VoidDelegate evt = DroppingCurrentDatabase;
            if (evt != null)
            {
                evt();
            }

            Logger.TraceInformation("SqlManager: dropping current database");

            MessagePort.Post(new Lantedor.Archiver.Database.DataLayer.Messages.DroppingCurrentDatabaseMessage());
            // The disconnect is posted instead of called, so it runs on the controller's thread
            // like the other state handling.
            m_databaselayerPort.Post(OnDatabaseDisconnected);
        }

        private void OnPostedAction(Action action)
        {
            action();
        }
        #endregion
        #endregion

        #region Public Api ---------------------------------------------------
        public void AddBookmark(UniqueSource usource, DateTime time, bool playback, string notes)
        {
            // The two type codes are fixed bookmark event types, one for a bookmark taken during
            // playback and one for live; they are passed through unchanged to the stored event, so
            // changing either value changes how existing bookmarks are matched.
            int type = playback ? 1073741840 : 1073741834;
            var query = new Lantedor.Archiver.Database.DataLayer.Queries.AddEventQuery(new Event(usource, type, time, 0, notes, ""));
            QueryWritePort.Post(query);
        }

        public void DeleteBookmark(Event bookmark)
        {
            var query = new Lantedor.Archiver.Database.DataLayer.Queries.DeleteEventQuery(bookmark);
            QueryWritePort.Post(query);
        }

        /// <summary>
        /// Delete a bookmark from its unique source and timestamp
        /// </summary>
        /// <param name="source">Unique Source</param>
        /// <param name="timestamp">Timestamp of the bookmark</param>
        public void DeleteBookmark(UniqueSource source, DateTime timestamp)
        {
            var query = new Lantedor.Archiver.Database.DataLayer.Queries.DeleteEventQuery(source, timestamp);
            QueryWritePort.Post(query);
        }

        public void EditBookmark(UniqueSource usource, DateTime time, string notes)
        {
            var query = new Lantedor.Archiver.Database.DataLayer.Queries.UpdateEventQuery(usource, notes, time);
            QueryWritePort.Post(query);
        }

        /// <summary>
        /// Gets a unique source object.
        /// </summary>
        /// <param name="guidColl">Source Guid.</param>
        /// <param name="guidEnc">Encoder Guid.</param>
        /// <param name="guidUsage">Usage Guid.</param>
        /// <param name="guidOrigin">Origin Guid.</param>
        /// <param name="guidMediaType">Media Type Guid.</param>
        /// <param name="nOriginType">Origin type.</param>
        /// <returns>The unique source object</returns>
        public UniqueSource GetUniqueSource(Guid guidColl, Guid guidEnc, Guid guidUsage, Guid guidOrigin, Guid guidMediaType, int nOriginType, bool createIfNotExist = true)
        {
            var uSource = new UniqueSource(guidColl, guidEnc, guidUsage, guidOrigin, guidMediaType, nOriginType);

            try
            {
                // With no ArchiverDatabase, the unsaved source is returned as it is; with a
                // database that is not connected, null is returned.
                if (this.ArchiverDatabase != null)
                {
                    if (this.ArchiverDatabase.IsConnected)
                    {
                        if (createIfNotExist)
                        {
                            var result = ArchiverDatabase.EndInsertData(m_archiverDatabase.BeginInsertData(new UniqueSource[] { uSource }, null, null));
                            // Only an insert that reports exactly one affected row returns the
                            // source; any other count, including a source that already exists,
                            // falls through and returns null.
                            if (result == 1)
                            {
                                return uSource;
                            }
                        }
                        else
                        {
                            var criteria = new Lantedor.Archiver.Database.Query.SourceSearchCriteria((Lantedor.Archiver.Database.Query.SourceFilter)null)
                            {
                                Filter = new Lantedor.Archiver.Database.Query.SourceFilter(guidColl, guidEnc, guidUsage, guidOrigin, guidMediaType, Lantedor.VideoSurveillance.Common.Enumerations.OriginType.Undefined),
                                MaximumResultsCount = 1
                            };

                            List<UniqueSource> results = ArchiverDatabase.EndGetData<UniqueSource>(m_archiverDatabase.BeginGetData<UniqueSource>(criteria, new List<UniqueSource>(0), null, null));
                            return results.FirstOrDefault();
                        }
                    }
                }
                else
                {
                    return uSource;
                }
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "Failed to get a UniqueSource");
            }

            return null;
        }

        public void ProtectVideoFile(Guid encoderId, DateTime start, DateTime end, string filepath, DateTime protectionEnd, bool infinite)
        {
            var query = new Lantedor.Archiver.Database.DataLayer.Queries.ProtectVideoFileQuery(encoderId, start, end, filepath, protectionEnd, infinite);
            QueryWritePort.Post(query);
        }

        /// <summary>
        /// Sets the database configuration
        /// </summary>
        /// <param name="config">Configuration of the database</param>
        /// <param name="thumbnailQueryEnabled">Value indicating if the thumbnail query is enabled or not</param>
        public void SetDatabaseConfiguration(IDatabaseConfiguration config, bool thumbnailQueryEnabled)
        {
            // The configuration is sent as a control message so that it is applied on the
            // activity's own queue.
            this.ReceiveControlMessage(new Lantedor.Archiver.Database.DataLayer.Messages.SetConfigurationMessage(config, thumbnailQueryEnabled));
        }

        public void SetRetentionConfigProvider(IRetentionPeriodConfigProvider provider)
        {
            this.m_retentionPeriodConfigProvider = provider;
        }

        /// <summary>
        /// Begin to start the manager. This method initializes a connection with
        /// the database server and setup the active database connection.
        /// </summary>
        public void Start(IDatabaseConfiguration config)
        {
            m_databaseConfiguration = config;
            // Start blocks until the activity has started; the configuration must be set first
            // because initialization reads it.
            this.EndStart(base.BeginStart(null, null));
        }

        /// <summary>
        /// Stop the manager.
        /// </summary>
        public void Stop()
        {
            this.EndStop(base.BeginStop(null, null));
        }

        public void UnprotectVideoFile(string filepath)
        {
            var query = new Lantedor.Archiver.Database.DataLayer.Queries.UnprotectVideoFileQuery(filepath);
            QueryWritePort.Post(query);
        }
        #endregion

        #region Protected Methods --------------------------------------------
        /// <summary>
        /// Post all the pending queries still in queue.
        /// </summary>
        protected void CheckPendingQueries()
        {
            // While disconnected, queries stay pending; each call posts at most one of them, the
            // next one popped.
            if (m_databaseConnected)
            {
                var neededToBePostedQuery = m_pendingQueries.Pop();
                if (neededToBePostedQuery != null)
                {
                    QueryWritePort.Post(neededToBePostedQuery);
                }
            }
        }
        #endregion
    }
}
