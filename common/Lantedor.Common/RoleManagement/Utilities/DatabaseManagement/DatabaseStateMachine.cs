using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Lantedor.Diagnostics.Logging;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;
using Lantedor.Synergis.Common.Enumerations;
using DatabaseStatus = Lantedor.Synergis.Routables.Notifications.DatabaseState;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    /// <summary>
    /// A role's database: its state (one state object at a time, entered and exited under
    /// <see cref="StateLock"/>), the connection the states share, the version the role expects and
    /// the upgrade items that lead to it. <see cref="Start"/> goes to the startup state, which
    /// connects, creates the database when it is missing and upgrades it when it is older.
    /// </summary>
    public abstract class DatabaseStateMachine : IDisposable
    {
        protected readonly object StateLock = new object();

        protected DatabaseStateMachine(DatabaseTypes databaseType, int expectedVersion, ILogger logger)
        {
            DatabaseType = databaseType;
            ExpectedVersion = expectedVersion;
            Logger = logger;
            CurrentState = DatabaseStatus.Stopped;
            PreviousState = DatabaseStatus.Stopped;
            UpgradeItems = new List<UpgradeItem>();
        }

        public event EventHandler<DatabaseStateEventArgs> DatabaseStateChanged;

        public event EventHandler DiskOrDatabaseFull;

        public DatabaseTypes DatabaseType { get; private set; }

        public int ExpectedVersion { get; private set; }

        /// <summary>The version the database holds; 0 until it is read.</summary>
        public int CurrentVersion { get; set; }

        public DatabaseStatus CurrentState { get; private set; }

        public DatabaseStatus PreviousState { get; private set; }

        public string ServerName { get; private set; }

        public string DatabaseName { get; private set; }

        public string DatabaseUser { get; private set; }

        public string DatabasePassword { get; private set; }

        public string ConnectionString { get; private set; }

        public virtual string VersionTableName
        {
            get { return "Version"; }
        }

        public IEnumerable<UpgradeItem> UpgradeItems { get; set; }

        protected internal ILogger Logger { get; private set; }

        protected SqlConnection Connection { get; set; }

        protected DatabaseStateBase State { get; set; }

        /// <summary>Points the machine at a database and goes to the startup state.</summary>
        public void Start(string serverName, string databaseName, string user, string password)
        {
            ServerName = serverName;
            DatabaseName = databaseName;
            DatabaseUser = user;
            DatabasePassword = password;
            var builder = new SqlConnectionStringBuilder { DataSource = serverName, InitialCatalog = databaseName };
            if (string.IsNullOrEmpty(user))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = user;
                builder.Password = password;
            }
            ConnectionString = builder.ConnectionString;
            GoToStartupState();
        }

        public abstract void GoToStartupState();

        protected abstract void GoToCreating(DatabaseCreateInfo info);

        public virtual void CreateDatabase(DatabaseCreateInfo info)
        {
            GoToCreating(info);
        }

        /// <summary>Called by the states as they reach a state; tells the listeners.</summary>
        protected internal void SetState(DatabaseStatus state, TransitionReason reason, string error = null)
        {
            PreviousState = CurrentState;
            CurrentState = state;
            DatabaseStateChanged?.Invoke(this, new DatabaseStateEventArgs(state, reason, error));
        }

        protected internal void GoToCreatingFromState(DatabaseCreateInfo info)
        {
            GoToCreating(info);
        }

        protected void OnDiskOrDatabaseFull()
        {
            DiskOrDatabaseFull?.Invoke(this, EventArgs.Empty);
        }

        public void TraceDebug(string message)
        {
            Logger?.TraceDebug(message);
        }

        public void Dispose()
        {
            lock (StateLock)
            {
                State?.Exit();
                State = null;
                Connection?.Dispose();
                Connection = null;
                if (CurrentState != DatabaseStatus.Stopped)
                    SetState(DatabaseStatus.Stopped, TransitionReason.Shutdown);
            }
        }
    }
}
