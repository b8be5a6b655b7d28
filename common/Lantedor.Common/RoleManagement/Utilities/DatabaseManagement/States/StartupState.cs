using System;
using System.Data.SqlClient;
using System.Linq;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.States
{
    /// <summary>
    /// Connects to the database server: a missing database is created, an older one is upgraded
    /// (when <see cref="AutoUpgrade"/>) or waits for an upgrade, the expected version connects.
    /// A server that cannot be reached leaves the database disconnected.
    /// </summary>
    public class StartupState : DatabaseStateBase
    {
        public StartupState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine)
            : base(connectionString, connection, databaseStateMachine)
        {
        }

        public virtual bool AutoUpgrade => false;

        public override void Enter()
        {
            var machine = DatabaseStateMachine;
            try
            {
                var masterBuilder = new SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = "master" };
                bool exists;
                using (var master = new SqlConnection(masterBuilder.ConnectionString))
                using (var command = new SqlCommand("SELECT DB_ID(@name)", master))
                {
                    command.Parameters.AddWithValue("@name", machine.DatabaseName);
                    master.Open();
                    exists = !(command.ExecuteScalar() is DBNull);
                }
                if (!exists)
                {
                    machine.GoToCreatingFromState(new DatabaseCreateInfo { Instance = machine.ServerName, Database = machine.DatabaseName, User = machine.DatabaseUser, Password = machine.DatabasePassword });
                    return;
                }

                Connection.ConnectionString = ConnectionString;
                Connection.Open();
                var reason = TransitionReason.None;
                string error = null;
                if (!IsValidDatabaseOwner(ref reason, ref error))
                {
                    machine.SetState(DatabaseState.Disconnected, reason, error);
                    return;
                }
                machine.CurrentVersion = ReadVersion();
                if (machine.CurrentVersion > machine.ExpectedVersion)
                {
                    machine.SetState(DatabaseState.Disconnected, TransitionReason.VersionNewerThanExpected);
                }
                else if (machine.CurrentVersion < machine.ExpectedVersion)
                {
                    if (!AutoUpgrade)
                    {
                        machine.SetState(DatabaseState.WaitingForUpgrade, TransitionReason.UpgradeRequired);
                        return;
                    }
                    machine.SetState(DatabaseState.Upgrading, TransitionReason.UpgradeRequired);
                    Upgrade();
                    machine.SetState(DatabaseState.Connected, TransitionReason.None);
                }
                else
                {
                    machine.SetState(DatabaseState.Connected, TransitionReason.None);
                }
            }
            catch (Exception ex)
            {
                machine.Logger?.TraceWarning("Database {0} on {1} is not reachable: {2}", machine.DatabaseName, machine.ServerName, ex.Message);
                machine.SetState(DatabaseState.Disconnected, TransitionReason.ConnectionFailed, ex.Message);
            }
        }

        protected virtual bool IsValidDatabaseOwner(ref TransitionReason transitionReason, ref string error)
        {
            return true;
        }

        private int ReadVersion()
        {
            using (var command = new SqlCommand("SELECT MAX([Version]) FROM [" + DatabaseStateMachine.VersionTableName.Replace("]", "]]") + "]", Connection))
            {
                var value = command.ExecuteScalar();
                return value is DBNull || value == null ? 0 : Convert.ToInt32(value);
            }
        }

        /// <summary>Runs the upgrade items from the database's version on, each where the last ended.</summary>
        private void Upgrade()
        {
            var machine = DatabaseStateMachine;
            foreach (var item in machine.UpgradeItems.Where(i => i.FromVersion >= machine.CurrentVersion).OrderBy(i => i.FromVersion))
            {
                if (item.FromVersion != machine.CurrentVersion)
                    throw new Upgrades.UpgradeException(string.Format("No upgrade leads from version {0}.", machine.CurrentVersion));
                item.Run(Connection);
                using (var command = new SqlCommand("UPDATE [" + machine.VersionTableName.Replace("]", "]]") + "] SET [Version] = @version", Connection))
                {
                    command.Parameters.AddWithValue("@version", item.ToVersion);
                    command.ExecuteNonQuery();
                }
                machine.CurrentVersion = item.ToVersion;
            }
        }
    }
}
