/*
 * Creates a role's database and its tables, then hands control back to the startup state. Enter
 * first connects to master and creates the named database, dropping it first when the create info
 * asks to overwrite. It then connects to the new database, runs the subclass's creation script one
 * batch at a time and writes the version table at the machine's expected version. Any failure
 * reports Disconnected with CreationFailed and stops there. Success reports Created and then calls
 * GoToStartupState, so the usual checks run on the fresh database.
 */
using System;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using Lantedor.Data;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.States
{
    using DatabaseState = Lantedor.Synergis.Routables.Notifications.DatabaseState;

    /// <summary>
    /// Creates the database (dropping it first when overwriting), runs the role's table creation
    /// script batch by batch (batches split on GO lines), writes the version table at the expected
    /// version, then goes back to startup.
    /// </summary>
    public abstract class CreatingState : DatabaseStateBase
    {
        /// <summary>
        /// Where and how to create: instance, database name, credentials and whether to overwrite.
        /// </summary>
        private readonly DatabaseCreateInfo m_info;

        protected CreatingState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine, DatabaseCreateInfo info)
            : base(connectionString, connection, databaseStateMachine)
        {
            m_info = info;
        }

        /// <summary>
        /// The T-SQL that builds the role's tables; GO lines divide it into batches.
        /// </summary>
        protected abstract string GetSpecificTablesCreationScript();

        /// <summary>The Azure SQL edition, service objective and size a role asks for; none by default.</summary>
        protected virtual void GetAzureSqlInfo(out string edition, out string serviceObjective, out string size)
        {
            edition = string.Empty;
            serviceObjective = string.Empty;
            size = string.Empty;
        }

        /// <summary>The batches of a script, split on lines that hold only GO.</summary>
        public static string[] SplitBatches(string script)
        {
            // A null script yields one empty batch. Multiline anchors the pattern to whole lines,
            // so a GO inside other text does not split, and IgnoreCase also matches go. Example:
            // "A\nGO\nB" splits into "A\n" and "\nB".
            return Regex.Split(script ?? string.Empty, @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase);
        }

        public override void Enter()
        {
            var machine = DatabaseStateMachine;
            machine.SetState(DatabaseState.Creating, TransitionReason.CreatingNewDatabase, null);
            try
            {
                // Opened on master because the target database may not exist yet.
                using (var master = new SqlConnection(DatabaseHelper.BuildConnectionString(m_info.Instance, "master", m_info.User, m_info.Password)))
                {
                    master.OpenWithRetry();
                    // The name goes in as a parameter and QUOTENAME brackets it inside the dynamic
                    // statement, because CREATE and DROP DATABASE take no parameters. With
                    // Overwrite, an existing database is first set single-user with rollback
                    // immediate, which rolls back other sessions' open work, and is then dropped.
                    // The IF DB_ID guard makes the create do nothing when the database exists and
                    // overwrite is off.
                    var sql = (m_info.Overwrite ? "IF DB_ID(@name) IS NOT NULL BEGIN DECLARE @drop nvarchar(400) = N'ALTER DATABASE ' + QUOTENAME(@name) + N' SET SINGLE_USER WITH ROLLBACK IMMEDIATE; DROP DATABASE ' + QUOTENAME(@name); EXEC (@drop) END; " : string.Empty)
                              + "IF DB_ID(@name) IS NULL BEGIN DECLARE @create nvarchar(400) = N'CREATE DATABASE ' + QUOTENAME(@name); EXEC (@create) END";
                    using (var command = new SqlCommand(sql, master))
                    {
                        command.Parameters.AddWithValue("@name", m_info.Database);
                        command.ExecuteNonQueryWithRetry();
                    }
                }

                using (var connection = new SqlConnection(DatabaseHelper.BuildConnectionString(m_info.Instance, m_info.Database, m_info.User, m_info.Password)))
                {
                    connection.OpenWithRetry();
                    foreach (var batch in SplitBatches(GetSpecificTablesCreationScript()))
                    {
                        // Skips empty pieces, such as the text before a leading GO or after a
                        // trailing one.
                        if (batch.Trim().Length == 0)
                            continue;
                        // CommandTimeout 0 lets a batch run with no time limit; unlike the master
                        // steps, these run without the retry helpers.
                        using (var command = new SqlCommand(batch, connection) { CommandTimeout = 0 })
                            command.ExecuteNonQuery();
                    }

                    // Stamps the new database with the machine's type and expected version, so the
                    // following startup finds it current and runs no upgrade.
                    DatabaseStateMachine.CreateVersionTable(connection, null, machine.VersionTableName, machine.DatabaseTypeColumnName, machine.VersionColumnName, machine.DatabaseType, machine.ExpectedVersion);
                }

                machine.SetState(DatabaseState.Created, TransitionReason.CreatingNewDatabase, null);
            }
            catch (Exception e)
            {
                // Only the message is kept, and startup is not entered after a failure.
                machine.SetState(DatabaseState.Disconnected, TransitionReason.CreationFailed, e.Message);
                return;
            }

            // Sits outside the try, so an exception from the startup state's entry is not reported
            // as CreationFailed.
            machine.GoToStartupState();
        }
    }
}
