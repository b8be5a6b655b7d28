/*
 * Checks at startup that the Archiver database belongs to this Archiver. It adds an Owner column
 * to the version table when the column is missing, reads the stored owner, and then either claims
 * the database or refuses it. Ownership lives in two places: the Owner column in the database, and
 * the AgentId, ActualDatabaseOwner and OverwriteOwner values on the state machine. A refusal
 * returns false with TransitionReason.OwnedByOtherArchiver and an error text naming both
 * Archivers.
 */
using System;
using Lantedor.Diagnostics;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;
using Lantedor.Data;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.Synergis.Routables.Notifications;

namespace Lantedor.Archiver.Database.Management.States
{
    /// <summary>
    /// This class is used to define the operation necessary to have the Archiver database version transition from the not
    /// initialize state to a fully operationnal state
    /// </summary>
    public class ArchiverStartupState : StartupState
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        /// <param name="connection">The connection to the database</param>
        /// <param name="databaseStateMachine">The state machine</param>
        public ArchiverStartupState(string connectionString, System.Data.SqlClient.SqlConnection connection, DatabaseStateMachine databaseStateMachine)
            : base(connectionString, connection, databaseStateMachine)
        {
        }

        /// <summary>
        /// This function is called to verify that the database is valid. ie. The server is present
        /// </summary>
        /// <returns>return true if the server is valid</returns>
        protected override bool IsValidDatabaseOwner(ref TransitionReason transitionReason, ref string error)
        {
            //verify the column "Owner" in the table exist
            try
            {
                // A separate connection is built from ConnectionString and disposed here, rather
                // than using the connection given to the constructor.
                using (var m_connection = new System.Data.SqlClient.SqlConnection(ConnectionString))
                {
                    // The ALTER runs only when INFORMATION_SCHEMA shows no Owner column on the dbo
                    // version table, so repeated startups leave an existing column and its value
                    // alone; a newly added column is null in every row.
                    var alterCommand = new System.Data.SqlClient.SqlCommand(
                        $@"IF NOT EXISTS(SELECT * FROM INFORMATION_SCHEMA.COLUMNS WHERE COLUMN_NAME = 'Owner' AND TABLE_SCHEMA = 'dbo' AND TABLE_NAME = '{DatabaseStateMachine.VersionTableName}')
ALTER TABLE [{DatabaseStateMachine.VersionTableName}] ADD [Owner] uniqueidentifier", m_connection);

                    m_connection.OpenWithRetry();
                    // Guid.Empty stands for no owner, and it stays so when the table has no rows
                    // or every Owner value is null.
                    var ownerGuid = Guid.Empty;
                    alterCommand.ExecuteNonQueryWithRetry();
                    DatabaseStateMachine.TraceDebug("Owner column created if not exist.");

                    var queryCommand = new System.Data.SqlClient.SqlCommand($@"SELECT [Owner] FROM [{DatabaseStateMachine.VersionTableName}]", m_connection);
                    using (var reader = queryCommand.ExecuteReaderWithRetry(System.Data.CommandBehavior.Default))
                    {
                        if (reader != null)
                        {
                            // Every row is read, so when several rows hold an owner, the last
                            // non-null one read wins.
                            while (reader.Read())
                            {
                                if (!(reader.IsDBNull(0) ))
                                {
                                    ownerGuid = reader.GetGuid(0);
                                }
                            }

                        }
                    }

                    // With any other kind of state machine the ownership rules are skipped and the
                    // method returns true.
                    var archiverStateMachine = DatabaseStateMachine as ArchiverDatabaseStateMachine;
                    if (archiverStateMachine != null)
                    {
                        DatabaseStateMachine.TraceDebug("Current Agent: {0} Current Owner: {1}", archiverStateMachine.AgentId, ownerGuid);
                        // Nothing is written when the stored owner already equals AgentId.
                        if (ownerGuid == Guid.Empty || archiverStateMachine.AgentId != ownerGuid)
                        {
                            // Claims the database when it has no owner, or when its owner is the
                            // one recorded by an earlier refusal and OverwriteOwner is set.
                            // Example: stored owner G and agent A; the first call refuses and
                            // records G in ActualDatabaseOwner; if OverwriteOwner is then true,
                            // the next call matches G and writes A.
                            if (ownerGuid == Guid.Empty || (archiverStateMachine.ActualDatabaseOwner == ownerGuid && archiverStateMachine.OverwriteOwner))
                            {
                                // The flag is cleared before the update runs, so it permits one
                                // takeover even if the update then throws.
                                archiverStateMachine.OverwriteOwner = false;
                                // The UPDATE has no WHERE clause and sets Owner on every row of
                                // the version table.
                                var updateVersionTableCommand = new System.Data.SqlClient.SqlCommand($@"UPDATE [{DatabaseStateMachine.VersionTableName}] SET [Owner] = @owner", m_connection);
                                updateVersionTableCommand.Parameters.AddWithValue("@owner", archiverStateMachine.AgentId);
                                updateVersionTableCommand.ExecuteNonQueryWithRetry();
                                DatabaseStateMachine.TraceInformation("Owner {0} to: {1}", archiverStateMachine.OverwriteOwner ? "overwritten" : "updated", archiverStateMachine.AgentId);
                            }
                            else
                            {
                                DatabaseStateMachine.TraceWarning("Could not take ownership of this database {0}\\{1}.  It is used by: {2}", DatabaseStateMachine.ServerName, DatabaseStateMachine.DatabaseName, ownerGuid);
                                // Recording the other owner here is what lets a later call with
                                // OverwriteOwner set take the database over.
                                archiverStateMachine.ActualDatabaseOwner = ownerGuid;
                                transitionReason = TransitionReason.OwnedByOtherArchiver;
                                error = $"The Archiver {archiverStateMachine.AgentId} is using a database that is already used by Archiver {ownerGuid}.";
                                return false;
                            }
                        }
                        else
                        {
                            DatabaseStateMachine.TraceInformation("The Archiver is the current owner of the database: {0}", archiverStateMachine.AgentId);
                        }
                    }
                    return true;
                }

            }
            catch (Exception ex)
            {
                // Any failure, such as a connection or SQL error, is only traced; the method then
                // returns true, so an error during the check never reports another owner.
                DatabaseStateMachine.TraceError(this, "Error verifying/adding that column {0} exist on table {1} : {2}",
                        "Owner",
                        DatabaseStateMachine.VersionTableName,
                        ex.Message);
            }
            return true;
        }
    }
}
