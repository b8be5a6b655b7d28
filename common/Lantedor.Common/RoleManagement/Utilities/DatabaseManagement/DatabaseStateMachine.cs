/*
 * Holds one role database's connection details, expected version and current state, and lets
 * subclasses supply the concrete startup and creating states. Start stores the target and calls
 * GoToStartupState. CreateDatabase stores the target, reports Disconnected and calls GoToCreating.
 * Stop and Dispose exit the current state and close the shared connection under StateLock. Every
 * state change goes through SetState, which records the previous state, traces it and raises
 * DatabaseStateChanged, the event the agent layer forwards.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Lantedor.Data;
using Lantedor.DatabaseManagement;
using Lantedor.Diagnostics.Logging;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.Upgrades;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement
{
    using DbState = Lantedor.Synergis.Routables.Notifications.DatabaseState;

    /// <summary>
    /// Drives one role database through its states: startup (connect, check type, owner and
    /// version, upgrade), creating, connected, disconnected. Subclasses pick the startup and
    /// creating states and the version table's name; the layer hands in the upgrade steps.
    /// </summary>
    public abstract class DatabaseStateMachine : IDatabaseStateMachine
    {
        /// <summary>
        /// Starts as Stopped and changes only in SetState.
        /// </summary>
        private DbState m_currentState = DbState.Stopped;
        private bool m_disposed;

        protected DatabaseStateMachine(DatabaseTypes databaseType, int expectedVersion, ILogger logger)
        {
            DatabaseType = databaseType;
            ExpectedVersion = expectedVersion;
            Logger = logger;
            // Stays Stopped until the first SetState copies the current state here.
            PreviousState = DbState.Stopped;
            // Stays empty until the agent layer assigns the subclass's steps in Initialize.
            UpgradeItems = new List<UpgradeItem>();
        }

        public event EventHandler<DatabaseStateEventArgs> DatabaseStateChanged;

        /// <summary>Raised when the server reports the disk or the database full.</summary>
        public event EventHandler DiskOrDatabaseFull;

        /// <summary>
        /// Subclasses override these names to match their schema; the table and the version column
        /// both default to Version.
        /// </summary>
        public virtual string VersionTableName
        {
            get { return "Version"; }
        }

        public virtual string DatabaseTypeColumnName
        {
            get { return "DatabaseType"; }
        }

        public virtual string VersionColumnName
        {
            get { return "Version"; }
        }

        public DatabaseTypes DatabaseType { get; private set; }

        SqlServerDatabaseType IDatabaseStateMachine.DatabaseType
        {
            get
            {
                // Auxiliary and Archiver map to their SQL Server types; every other database type
                // reads as Other.
                return DatabaseType == DatabaseTypes.Auxiliary ? SqlServerDatabaseType.AuxArchiver
                    : DatabaseType == DatabaseTypes.Archiver ? SqlServerDatabaseType.Archiver : SqlServerDatabaseType.Other;
            }
        }

        public int ExpectedVersion { get; private set; }

        /// <summary>The version read from the version table; -1 until read.</summary>
        public int CurrentVersion { get; set; } = -1;

        public DbState CurrentState
        {
            get { return m_currentState; }
        }

        public DbState PreviousState { get; private set; }

        public Guid OwnerGuid { get; set; }

        public ILogger Logger { get; private set; }

        public string ServerName { get; private set; }
        public string DatabaseName { get; private set; }
        public string DatabaseUser { get; private set; }
        public string DatabasePassword { get; private set; }

        /// <summary>Creates the database when startup finds none.</summary>
        public bool CreateIfMissing { get; set; } = true;

        public string ConnectionString
        {
            // Null until Start or CreateDatabase sets a server; a null DatabaseName gives a string
            // for master, as BuildConnectionString does.
            get { return ServerName == null ? null : DatabaseHelper.BuildConnectionString(ServerName, DatabaseName, DatabaseUser, DatabasePassword); }
        }

        /// <summary>The steps from any older version up to <see cref="ExpectedVersion"/>.</summary>
        public IEnumerable<UpgradeItem> UpgradeItems { get; set; }

        /// <summary>
        /// Stop and Dispose take this lock around State and Connection; it is protected so that
        /// subclass state code can take the same lock.
        /// </summary>
        protected object StateLock { get; } = new object();

        protected SqlConnection Connection { get; set; }

        protected DatabaseStateBase State { get; set; }

        /// <summary>Points the machine at a database and goes to startup.</summary>
        public void Start(string server, string database, string user, string password)
        {
            ServerName = server;
            DatabaseName = database;
            DatabaseUser = user;
            DatabasePassword = password;
            // The target is stored first, so ConnectionString already reflects it when
            // GoToStartupState runs.
            GoToStartupState();
        }

        /// <summary>Leaves the current state and closes the connection.</summary>
        public void Stop()
        {
            lock (StateLock)
            {
                if (State != null)
                {
                    // The state is exited before the connection is closed, and set to null so that
                    // a second Stop or Dispose skips it.
                    State.Exit();
                    State = null;
                }

                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }

            // Raised after the lock is released. Stop always reports Disconnected with reason
            // Shutdown and no message, even when it was already stopped.
            SetState(DbState.Disconnected, TransitionReason.Shutdown, null);
        }

        public abstract void GoToStartupState();

        protected abstract void GoToCreating(DatabaseCreateInfo info);

        /// <summary>Goes to the creating state, which builds the database and then starts up again.</summary>
        public virtual void CreateDatabase(DatabaseCreateInfo info)
        {
            ServerName = info.Instance;
            DatabaseName = info.Database;
            DatabaseUser = info.User;
            DatabasePassword = info.Password;
            // Listeners see Disconnected with reason CreatingNewDatabase before the creating state
            // takes over, and the trace already shows the new server and database.
            SetState(DbState.Disconnected, TransitionReason.CreatingNewDatabase, null);
            GoToCreating(info);
        }

        public virtual void DropDatabase(DatabaseDropInfo info)
        {
            // Connects to master because a connection cannot drop the database it is using.
            using (var connection = new SqlConnection(DatabaseHelper.BuildConnectionString(info.Instance, "master", info.User, info.Password)))
            using (var command = new SqlCommand("IF DB_ID(@name) IS NOT NULL BEGIN DECLARE @sql nvarchar(400) = N'ALTER DATABASE ' + QUOTENAME(@name) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@name); EXEC (@sql) END", connection))
            {
                // The batch acts only if the database exists, so a missing database is a no-op. It
                // forces single-user mode with immediate rollback to end other sessions, then
                // drops the database. The name arrives as a parameter and QUOTENAME brackets it
                // inside the dynamic statement.
                command.Parameters.AddWithValue("@name", info.Database);
                connection.OpenWithRetry();
                command.ExecuteNonQueryWithRetry();
            }
        }

        /// <summary>Creates the version table in an existing database and writes one row of type and version.</summary>
        public static void CreateDatabaseVersionTable(DatabaseVersionTableCreationInfo info)
        {
            // Always uses integrated security, since the user and password are passed as null.
            using (var connection = new SqlConnection(DatabaseHelper.BuildConnectionString(info.Instance, info.Database, null, null)))
            {
                connection.OpenWithRetry();
                CreateVersionTable(connection, null, info.VersionTableName, info.DatabaseTypeColumnName, info.VersionColumnName, info.Type, info.Version);
            }
        }

        internal static void CreateVersionTable(SqlConnection connection, SqlTransaction transaction, string table, string typeColumn, string versionColumn, DatabaseTypes type, int version)
        {
            // Table and column names are formatted into the SQL inside square brackets; the type
            // and version are parameters. The table is created only if absent, then emptied and
            // given one row, so repeated calls leave exactly one row with the latest values.
            // Example: version 12 leaves a single row holding the type's int value and 12.
            var sql = string.Format(
                "IF OBJECT_ID(N'[dbo].[{0}]') IS NULL CREATE TABLE [dbo].[{0}] ([{1}] int NOT NULL, [{2}] int NOT NULL); " +
                "DELETE FROM [dbo].[{0}]; INSERT INTO [dbo].[{0}] ([{1}], [{2}]) VALUES (@type, @version)",
                table, typeColumn, versionColumn);
            // With a null transaction, the command runs outside any transaction.
            using (var command = new SqlCommand(sql, connection, transaction))
            {
                command.Parameters.AddWithValue("@type", (int)type);
                command.Parameters.AddWithValue("@version", version);
                command.ExecuteNonQueryWithRetry();
            }
        }

        /// <summary>Moves to a state and tells the listeners.</summary>
        public void SetState(DbState state, TransitionReason reason, string message = null)
        {
            // The previous state is recorded even when the new state equals the current one, so a
            // repeated state leaves both values equal.
            PreviousState = m_currentState;
            m_currentState = state;
            // Example trace: "Database SQL1\Roles: Disconnected (Shutdown)", with ": " and the
            // message added when one is given.
            TraceInformation("Database {0}\\{1}: {2} ({3}){4}", ServerName, DatabaseName, state, reason, message == null ? string.Empty : ": " + message);
            // The delegate is copied to a local so that a listener unsubscribing between the check
            // and the call cannot leave a null to invoke.
            var handler = DatabaseStateChanged;
            if (handler != null)
                handler(this, new DatabaseStateEventArgs(state, reason, message));
        }

        /// <summary>Tells the listeners when an error is the server's "filegroup full" (1105) or "log full" (9002).</summary>
        internal void ReportIfFull(Exception error)
        {
            var sql = error as SqlException;
            // Any other exception or SQL error number is ignored.
            if (sql != null && (sql.Number == 1105 || sql.Number == 9002))
                OnDiskOrDatabaseFull();
        }

        protected void OnDiskOrDatabaseFull()
        {
            DiskOrDatabaseFull?.Invoke(this, EventArgs.Empty);
        }

        protected internal void GoToCreatingFromState(DatabaseCreateInfo info)
        {
            // Gives state classes in the same assembly a way to reach the protected GoToCreating.
            GoToCreating(info);
        }

        public void TraceDebug(string format, params object[] args)
        {
            // This helper and the other trace helpers do nothing when no logger was given.
            if (Logger != null) Logger.TraceDebug(format, args);
        }

        public void TraceInformation(string format, params object[] args)
        {
            if (Logger != null) Logger.TraceInformation(format, args);
        }

        public void TraceWarning(string format, params object[] args)
        {
            if (Logger != null) Logger.TraceWarning(format, args);
        }

        public void TraceError(object sender, string format, params object[] args)
        {
            // The sender's type name and ": " are placed in front of the format text; a null
            // sender adds nothing.
            if (Logger != null) Logger.TraceError((sender == null ? string.Empty : sender.GetType().Name + ": ") + format, args);
        }

        public void Dispose()
        {
            // A second call does nothing. Unlike Stop, disposal raises no state change, so
            // listeners keep the last state that was reported.
            if (m_disposed)
                return;
            m_disposed = true;
            lock (StateLock)
            {
                if (State != null)
                {
                    State.Exit();
                    State = null;
                }

                if (Connection != null)
                {
                    Connection.Dispose();
                    Connection = null;
                }
            }
        }
    }
}
