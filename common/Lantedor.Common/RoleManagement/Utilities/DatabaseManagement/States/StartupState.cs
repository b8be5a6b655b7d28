/*
 * Decides what the machine does with a database when it starts. Enter checks that the database
 * exists, either creating it through the creating state or reporting DatabaseNotFound. It then
 * opens the connection and reads type and version from the version table, and rejects a wrong
 * type, a refused owner or a newer version. An older version either waits for upgrade or, when
 * AutoUpgrade is on, runs the upgrade items chained by version, each step in its own transaction.
 * Every outcome goes through SetState, and any exception ends in Disconnected with
 * ConnectionFailed.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Lantedor.Data;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.RoleManagement.Utilities.DatabaseManagement.States
{
    using DatabaseState = Lantedor.Synergis.Routables.Notifications.DatabaseState;

    /// <summary>
    /// Connects to the database (creating it first when it is missing), checks its type, owner and
    /// version, runs the upgrade steps when <see cref="AutoUpgrade"/> allows, and ends connected
    /// or disconnected with the reason.
    /// </summary>
    public class StartupState : DatabaseStateBase
    {
        public StartupState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine)
            : base(connectionString, connection, databaseStateMachine)
        {
        }

        /// <summary>Whether an older database is upgraded at once rather than left waiting.</summary>
        public virtual bool AutoUpgrade
        {
            // False here, so an older database stops at WaitingForUpgrade unless a subclass
            // overrides this.
            get { return false; }
        }

        public override void Enter()
        {
            var machine = DatabaseStateMachine;
            try
            {
                if (!DatabaseHelper.DatabaseExists(machine.ServerName, machine.DatabaseName, machine.DatabaseUser, machine.DatabasePassword))
                {
                    if (machine.CreateIfMissing)
                    {
                        // Control passes to the creating state, which returns to startup on
                        // success; this Enter then just returns.
                        machine.GoToCreatingFromState(new DatabaseCreateInfo
                        {
                            Instance = machine.ServerName,
                            Database = machine.DatabaseName,
                            User = machine.DatabaseUser,
                            Password = machine.DatabasePassword,
                        });
                    }
                    else
                    {
                        machine.SetState(DatabaseState.Disconnected, TransitionReason.DatabaseNotFound, null);
                    }

                    return;
                }

                // Set each time before opening, so the connection uses this state's connection
                // string.
                Connection.ConnectionString = ConnectionString;
                Connection.OpenWithRetry();

                var info = GetDatabaseInfo();
                // Stored before any check, so even a rejected database shows its version; it is -1
                // when the version table is empty.
                machine.CurrentVersion = info.Value;
                // Types must match, except that an Archiver machine also accepts an
                // ArchiveDatabase. An empty version table reads as type None, which fails this
                // check for any other machine type.
                if (info.Key != machine.DatabaseType && !(machine.DatabaseType == DatabaseTypes.Archiver && info.Key == DatabaseTypes.ArchiveDatabase))
                {
                    machine.SetState(DatabaseState.Disconnected, TransitionReason.WrongDatabaseType, info.Key.ToString());
                    return;
                }

                var reason = TransitionReason.None;
                string error = null;
                // An override sets reason and error when it refuses, and they go straight into the
                // Disconnected state.
                if (!IsValidDatabaseOwner(ref reason, ref error))
                {
                    machine.SetState(DatabaseState.Disconnected, reason, error);
                    return;
                }

                // Example: expected 5 and found 7 reports VersionNewerThanExpected with the detail
                // "7".
                if (info.Value > machine.ExpectedVersion)
                {
                    machine.SetState(DatabaseState.Disconnected, TransitionReason.VersionNewerThanExpected, info.Value.ToString());
                    return;
                }

                if (info.Value < machine.ExpectedVersion)
                {
                    if (!AutoUpgrade)
                    {
                        // Example detail: "3 < 5".
                        machine.SetState(DatabaseState.WaitingForUpgrade, TransitionReason.Startup, info.Value + " < " + machine.ExpectedVersion);
                        return;
                    }

                    machine.SetState(DatabaseState.Upgrading, TransitionReason.Startup, null);
                    // On failure, Upgrade has already set Disconnected with its reason.
                    if (!Upgrade(info.Key, info.Value))
                        return;
                    // Migrated is reported just before Connected, so listeners see both
                    // transitions.
                    machine.SetState(DatabaseState.Migrated, TransitionReason.Startup, null);
                }

                machine.SetState(DatabaseState.Connected, TransitionReason.Startup, null);
            }
            catch (Exception e)
            {
                // The exception goes to ReportIfFull before the state changes; only its message
                // travels with the state.
                machine.ReportIfFull(e);
                machine.SetState(DatabaseState.Disconnected, TransitionReason.ConnectionFailed, e.Message);
            }
        }

        /// <summary>The type and version written in the version table.</summary>
        protected KeyValuePair<DatabaseTypes, int> GetDatabaseInfo()
        {
            var machine = DatabaseStateMachine;
            // Opens the connection when it is not already open, so this works even if Enter has
            // not opened it.
            if (Connection.State != System.Data.ConnectionState.Open)
            {
                Connection.ConnectionString = ConnectionString;
                Connection.OpenWithRetry();
            }

            // Column and table names come from the machine and are bracketed, not passed as
            // parameters. Only the first row is read, with no ORDER BY.
            var sql = string.Format("SELECT TOP 1 [{0}], [{1}] FROM [dbo].[{2}]", machine.DatabaseTypeColumnName, machine.VersionColumnName, machine.VersionTableName);
            using (var command = new SqlCommand(sql, Connection))
            using (var reader = command.ExecuteReaderWithRetry())
            {
                if (!reader.Read())
                    return new KeyValuePair<DatabaseTypes, int>(DatabaseTypes.None, -1);
                // Both columns go through Convert.ToInt32, so any numeric SQL type works, but a
                // NULL throws.
                return new KeyValuePair<DatabaseTypes, int>((DatabaseTypes)Convert.ToInt32(reader.GetValue(0)), Convert.ToInt32(reader.GetValue(1)));
            }
        }

        /// <summary>Whether this role may use the database; a subclass checks its owner column.</summary>
        protected virtual bool IsValidDatabaseOwner(ref TransitionReason transitionReason, ref string error)
        {
            // Accepts every database; an override that refuses returns false after setting the
            // reason and error.
            return true;
        }

        /// <summary>Runs, in order, each step that starts at the version reached so far, each in its own transaction.</summary>
        private bool Upgrade(DatabaseTypes type, int version)
        {
            var machine = DatabaseStateMachine;
            // Copied once to a list, so every lookup in the loop sees the same steps.
            var steps = machine.UpgradeItems.ToList();
            while (version < machine.ExpectedVersion)
            {
                // Steps chain by version. Example: from 3 with expected 5 and steps 3→4 and 4→5,
                // it runs 3→4 and then 4→5. The first step with a matching FromVersion is used,
                // and a step whose ToVersion goes past ExpectedVersion ends the loop.
                var step = steps.FirstOrDefault(s => s.FromVersion == version);
                if (step == null)
                {
                    machine.SetState(DatabaseState.Disconnected, TransitionReason.UpgradeFailed, "No upgrade step from version " + version);
                    return false;
                }

                try
                {
                    // The version update runs in the same transaction as the step, so the stored
                    // version moves only when the commit succeeds.
                    using (var transaction = Connection.BeginTransaction())
                    {
                        step.Run(Connection, transaction);
                        using (var command = new SqlCommand(string.Format("UPDATE [dbo].[{0}] SET [{1}] = @version", machine.VersionTableName, machine.VersionColumnName), Connection, transaction))
                        {
                            command.Parameters.AddWithValue("@version", step.ToVersion);
                            command.ExecuteNonQuery();
                        }

                        transaction.Commit();
                    }
                }
                catch (Exception e)
                {
                    machine.ReportIfFull(e);
                    // The detail names the step through its ToString, followed by the error
                    // message.
                    machine.SetState(DatabaseState.Disconnected, TransitionReason.UpgradeFailed, step + ": " + e.Message);
                    return false;
                }

                machine.TraceInformation("Database upgraded by {0}", step);
                version = step.ToVersion;
                // Updated after each committed step, so a later failure still shows how far the
                // upgrade got.
                machine.CurrentVersion = version;
            }

            return true;
        }
    }
}
