using System;
using System.Collections.Generic;
using System.Data.SqlClient;

using Lantedor.DatabaseManagement;
using Lantedor.Diagnostics.Logging;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;
using Lantedor.StreamManagement.Database.States;
using Lantedor.StreamManagement.Role.Database.States;
using Lantedor.StreamManagement.Role.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.StreamManagement.Role.Database
{
    /// <summary>
    /// Type supporting all operations pertaining to the Data Layer use Cases
    /// </summary>
    internal static class LocatorDatabase
    {
        /// <summary>
        /// Please update this constant on each change in the database table structure.
        /// Updates the upgradables (non-released) database version.
        /// </summary>
        public const int CurrentVersion = 560004;

        /// <summary>
        /// Contains a list of DatabaseUpgrade from the current database version to the next version.
        /// </summary>
        public static IEnumerable<UpgradeItem> UpgradeItems
        {
            // Each item upgrades from its first version to its second. Every step must start where
            // the previous one ended, and the last must end at CurrentVersion. Steps are not
            // always +1; for example, 500007 goes straight to 520000. No step here starts below
            // 500001. Items are created anew on every enumeration.
            get
            {
                // If adding an upgrade item, make sure to increment CurrentVersion accordingly.
                // An upgrade note is needed to let system admins know that they have an Sql process that require action.
                yield return new ScriptUpgradeItem(500001, 500002, Scripts.UpgradeItem_500001_500002);
                yield return new ScriptUpgradeItem(500002, 500003, Scripts.UpgradeItem_500002_500003);
                yield return new ScriptUpgradeItem(500003, 500004, Scripts.UpgradeItem_500003_500004);
                yield return new ScriptUpgradeItem(500004, 500005, Scripts.UpgradeItem_500004_500005);
                yield return new ScriptUpgradeItem(500005, 500006, Scripts.UpgradeItem_500005_500006);
                yield return new ScriptUpgradeItem(500006, 500007, Scripts.UpgradeItem_500006_500007);
                yield return new ScriptUpgradeItem(500007, 520000, Scripts.UpgradeItem_500007_520000);
                yield return new ScriptUpgradeItem(520000, 520001, Scripts.UpgradeItem_520000_520001);
                yield return new ScriptUpgradeItem(520001, 520002, Scripts.UpgradeItem_520001_520002);
                yield return new ScriptUpgradeItem(520002, 521001, Scripts.UpgradeItem_520002_521001);
                yield return new ScriptUpgradeItem(521001, 530000, Scripts.UpgradeItem_521001_530000);
                yield return new ScriptUpgradeItem(530000, 530001, Scripts.UpgradeItem_530000_530001);
                yield return new ScriptUpgradeItem(530001, 530002, Scripts.UpgradeItem_530001_530002);
                yield return new ScriptUpgradeItem(530002, 530003, Scripts.UpgradeItem_530002_530003);
                yield return new ScriptUpgradeItem(530003, 530004, Scripts.UpgradeItem_530003_530004);
                yield return new ScriptUpgradeItem(530004, 560000, Scripts.UpgradeItem_530004_560000);
                yield return new ScriptUpgradeItem(560000, 560001, Scripts.UpgradeItem_560000_560001);
                yield return new ScriptUpgradeItem(560001, 560002, Scripts.UpgradeItem_560001_560002);
                yield return new ScriptUpgradeItem(560002, 560003, Scripts.UpgradeItem_560002_560003);
                // When adding a step, this line's target becomes the literal 560004, and the new
                // last step ends at the raised CurrentVersion.
                yield return new ScriptUpgradeItem(560003, CurrentVersion, Scripts.UpgradeItem_560003_560004);
            }
        }
    }

    /// <summary>
    /// This class represents the state machine of the Locator role database and handles the transitions
    /// between the different states it can be in.
    /// </summary>
    internal sealed class LocatorDatabaseStateMachine : DatabaseStateMachine
    {
        /// <summary>
        /// LocatorDatabaseStateMachine constructors
        /// </summary>
        /// <param name="logger">Logging facility to be used.</param>
        public LocatorDatabaseStateMachine(ILogger logger)
                : base(DatabaseTypes.Locator, LocatorDatabase.CurrentVersion, logger)
        {
        }

        /// <summary>
        /// Unconditionally go to the Creating state. If we are in that state, it is because the database is not created yet.
        /// We know that based on the startup to creating state transition is and exception was thrown while starting.
        /// </summary>
        protected override void GoToCreating(DatabaseCreateInfo info)
        {
            // The lock keeps the old state's Exit and the new state's Enter from interleaving with
            // another transition. Unlike the startup transition, the existing connection is handed
            // on unchanged.
            lock (StateLock)
            {
                State?.Exit();
                State = new LocatorCreatingState(ConnectionString, Connection, this, info);
                State.Enter();
            }
        }

        /// <summary>
        /// Go to startup state.
        /// </summary>
        public override void GoToStartupState()
        {
            lock (StateLock)
            {
                State?.Exit();
                // The old state exits before its connection is disposed. Startup always begins
                // with a new, unopened SqlConnection, which is why the connection string is passed
                // separately.
                Connection?.Dispose();

                Connection = new SqlConnection();
                State = new LocatorStartupState(ConnectionString, Connection, this);
                State.Enter();
            }
        }
    }

    internal sealed class LocatorDatabaseLayer : RoleDatabaseLayer
    {
        #region Fields

        private LocatorDatabaseStateMachine m_databaseStateMachine;
        private bool m_isDisposed;
        private ILogger m_logger;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Creates the database layer of the Locator role and its state machine.
        /// </summary>
        /// <param name="proxy">Interface realizing all RM services</param>
        /// <param name="logger">Logging facility to be used.</param>
        public LocatorDatabaseLayer(IDatastoreProxy proxy, ILogger logger)
            : base(proxy)
        {
            // This layer owns the state machine and disposes it in Dispose.
            m_logger = logger;
            m_databaseStateMachine = new LocatorDatabaseStateMachine(logger);
            m_databaseStateMachine.DatabaseStateChanged += OnDatabaseStateChanged;
            m_databaseStateMachine.DiskOrDatabaseFull += OnDiskOrDatabaseFull;
        }

        public event EventHandler DatabaseConnected;

        public event EventHandler DatabaseWaitingForUpgrade;

        public event EventHandler<DatabaseStateEventArgs> DatabaseDisconnected;

        public event EventHandler DiskOrDatabaseFull;

        #endregion Constructors

        #region IDatabaseLayer properties

        public string ComponentName
        {
            get { return "Database"; }
        }

        public bool IsRunning
        {
            // True only in Connected; every other state, Upgrading included, counts as not
            // running.
            get { return State == Synergis.Routables.Notifications.DatabaseState.Connected; }
        }

        public Exception LastError
        {
            // Always null, because errors are not recorded here.
            get { return null; }
        }

        public Synergis.Routables.Notifications.DatabaseState State
        {
            get { return m_databaseStateMachine.CurrentState; }
        }

        public int Version
        {
            get { return m_databaseStateMachine.CurrentVersion; }
        }

        #endregion IDatabaseLayer properties

        #region Event Handling

        protected override void Dispose(bool disposing)
        {
            // Runs once. Afterwards the state machine is null, so State, Version and the status
            // methods must not be called. base.Dispose runs on every call.
            if (!m_isDisposed && disposing)
            {
                m_databaseStateMachine.DatabaseStateChanged -= OnDatabaseStateChanged;
                m_databaseStateMachine.Dispose();
                m_databaseStateMachine = null;
                m_logger = null;
                m_isDisposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Event Handling

        #region Public Methods

        private void OnDatabaseStateChanged(object sender, DatabaseStateEventArgs stateEventArgs)
        {
            Synergis.Routables.Notifications.DatabaseState state = stateEventArgs.State;
            Synergis.Routables.Notifications.TransitionReason reason = stateEventArgs.TransitionReason;
            m_logger.TraceInformation("Database state changed to {0} ({1}).", state, reason);

            switch (state)
            {
                case Synergis.Routables.Notifications.DatabaseState.Connected:
                    // Reaching Connected by finishing an upgrade does not raise DatabaseConnected;
                    // only the other routes into Connected do.
                    if (m_databaseStateMachine.PreviousState != Synergis.Routables.Notifications.DatabaseState.Upgrading)
                        DatabaseConnected?.Invoke(this, System.EventArgs.Empty);
                    break;
                case Synergis.Routables.Notifications.DatabaseState.Creating:
                case Synergis.Routables.Notifications.DatabaseState.Stopped:
                case Synergis.Routables.Notifications.DatabaseState.Disconnected:
                    // Creating, Stopped and Disconnected all raise DatabaseDisconnected with the
                    // original arguments, so handlers can read the actual state and reason. Other
                    // states are only logged.
                    DatabaseDisconnected?.Invoke(this, stateEventArgs);
                    break;
                case Synergis.Routables.Notifications.DatabaseState.WaitingForUpgrade:
                    DatabaseWaitingForUpgrade?.Invoke(this, System.EventArgs.Empty);
                    break;
            }
        }

        private void OnDiskOrDatabaseFull(object sender, System.EventArgs e)
        {
            DiskOrDatabaseFull?.Invoke(this, e);
        }

        /// <summary>
        /// Get detailed description of database status that suits GUI and logging needs.
        /// </summary>
        public string GetStatusMessage()
        {
            return $"Database '{m_databaseStateMachine.DatabaseName}' on server '{m_databaseStateMachine.ServerName}' is {State}.";
        }

        public void Initialize(System.Guid roleEntityGuid, ServiceModel.Publishing.ServiceDomain serviceDomain)
        {
            // Hands this layer's state machine to the base initialisation.
            Initialize(roleEntityGuid, m_databaseStateMachine, serviceDomain);
        }

        public string Status()
        {
            var sb = new System.Text.StringBuilder();

            // Errors from the getters are written into the returned text instead of being thrown,
            // and lines written before the failure are kept.
            try
            {
                sb.AppendFormat("Database Server : {0}\r\n", ServerName);
                sb.AppendFormat("  Database Name : {0}\r\n", DatabaseName);
                sb.AppendFormat("        Version : {0}\r\n", Version);
                sb.AppendFormat("  Current State : {0}\r\n", CurrentState);
            }
            catch (System.Exception ex)
            {
                sb.AppendFormat(" *** ERROR : {0}\r\n", ex);
            }

            return sb.ToString();
        }

        protected override IEnumerable<UpgradeItem> GetDatabaseUpgradeItems()
        {
            return LocatorDatabase.UpgradeItems;
        }

        #endregion Public Methods
    }
}
