using System;
using System.Data.SqlClient;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.States
{
    /// <summary>
    /// Creates the role's database, its version table at the expected version, and the role's own
    /// tables from its creation script; then starts over.
    /// </summary>
    public abstract class CreatingState : DatabaseStateBase
    {
        private readonly DatabaseCreateInfo m_info;

        protected CreatingState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine, DatabaseCreateInfo info)
            : base(connectionString, connection, databaseStateMachine)
        {
            m_info = info;
        }

        protected abstract string GetSpecificTablesCreationScript();

        protected virtual void GetAzureSqlInfo(out string edition, out string serviceObjective, out string size)
        {
            edition = string.Empty;
            serviceObjective = string.Empty;
            size = string.Empty;
        }

        public override void Enter()
        {
            var machine = DatabaseStateMachine;
            machine.SetState(DatabaseState.Creating, TransitionReason.CreatingNewDatabase);
            try
            {
                string name = "[" + m_info.Database.Replace("]", "]]") + "]";
                var masterBuilder = new SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = "master" };
                using (var master = new SqlConnection(masterBuilder.ConnectionString))
                {
                    master.Open();
                    if (m_info.Overwrite)
                        ExecuteScript(master, "IF DB_ID(N'" + m_info.Database.Replace("'", "''") + "') IS NOT NULL DROP DATABASE " + name);
                    ExecuteScript(master, "CREATE DATABASE " + name);
                }
                using (var database = new SqlConnection(ConnectionString))
                {
                    database.Open();
                    string versionTable = "[" + machine.VersionTableName.Replace("]", "]]") + "]";
                    ExecuteScript(database, "CREATE TABLE " + versionTable + " ([DatabaseType] int NOT NULL, [Version] int NOT NULL)");
                    using (var command = new SqlCommand("INSERT INTO " + versionTable + " ([DatabaseType], [Version]) VALUES (@type, @version)", database))
                    {
                        command.Parameters.AddWithValue("@type", (int)machine.DatabaseType);
                        command.Parameters.AddWithValue("@version", machine.ExpectedVersion);
                        command.ExecuteNonQuery();
                    }
                    ExecuteScript(database, GetSpecificTablesCreationScript());
                }
            }
            catch (Exception ex)
            {
                machine.Logger?.TraceWarning("Database {0} could not be created: {1}", m_info.Database, ex.Message);
                machine.SetState(DatabaseState.Disconnected, TransitionReason.ConnectionFailed, ex.Message);
                return;
            }
            machine.GoToStartupState();
        }
    }
}
