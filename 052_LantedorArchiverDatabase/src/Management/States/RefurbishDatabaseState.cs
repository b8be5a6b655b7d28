/*
 * Empties an existing Archiver database of its data while keeping its schema and version rows, and
 * optionally stamps a new owner. RefurbishDatabase first uses IsVersionCurrent to check that the
 * database is an archive database at the expected version, then flushes it and writes OwnerGuid.
 * The static FlushTables flushes any database that exists on the given server, without the version
 * check. Both paths go through ExecuteFlushTables, which creates, runs and drops a temporary
 * stored procedure.
 */
using System.Data.SqlClient;
using Lantedor.Archiver.Database.Management.Scripts;
using Lantedor.Data;
using Lantedor.Diagnostics.Logging;
using Lantedor.RoleManagement.Utilities.DatabaseManagement;
using Lantedor.RoleManagement.Utilities.DatabaseManagement.States;

namespace Lantedor.Archiver.Database.Management.States
{
    public class RefurbishDatabaseState : StartupState
    {
        public RefurbishDatabaseState(string connectionString, SqlConnection connection, DatabaseStateMachine databaseStateMachine) 
            : base(connectionString, connection, databaseStateMachine)
        {
        }

        public bool IsVersionCurrent()
        {
            // GetDatabaseInfo yields a pair of database type and version; both must match for the
            // database to count as current.
            var info = GetDatabaseInfo();
            return info.Key == Synergis.Common.Enumerations.DatabaseTypes.ArchiveDatabase && info.Value == DatabaseStateMachine.ExpectedVersion;
        }

        public bool RefurbishDatabase()
        {
            // The && stops the flush from running at all when the type or version does not match,
            // and a failed flush returns false before any owner is written.
            if (IsVersionCurrent()
                && ExecuteFlushTables(DatabaseStateMachine.ServerName, DatabaseStateMachine.DatabaseName, DatabaseStateMachine.Logger))
            {
                // An empty OwnerGuid leaves the Owner column as the flush left it.
                if (DatabaseStateMachine.OwnerGuid == System.Guid.Empty)
                {
                    return true;
                }

                string szOutput;
                // The update targets SecurityCenterVersion, which the flush procedure keeps, and
                // sets Owner on every row.
                if(!TSqlDatabaseHelper.ExecuteQuery(string.Format("Update [{0}].[dbo].[SecurityCenterVersion] set [Owner] = '{1}'"
                                                                 , DatabaseStateMachine.DatabaseName
                                                                 , DatabaseStateMachine.OwnerGuid), DatabaseStateMachine.ServerName, DatabaseStateMachine.DatabaseName, out szOutput))
                {
                    DatabaseStateMachine.Logger?.Warning?.Trace($"Error while executing takeOwnership: {szOutput}");
                    return false;
                }
                return true;
            }
            return false;
        }

        #region Helper

        public static bool FlushTables(string server, string databaseName, ILogger logger)
        {
            // The presence check comes first, so nothing is executed against a database that does
            // not exist, and the result is then false.
            return TSqlDatabaseHelper.IsDatabasePresent(server, databaseName)
                && ExecuteFlushTables(server, databaseName, logger);
        }

        private static bool ExecuteFlushTables(string server, string databaseName, ILogger logger)
        {
            // The procedure deletes the rows of every base table except SecurityCenterVersion,
            // FusionStream, Source and Certificate, then empties Source, Certificate and
            // FusionStream last; SecurityCenterVersion keeps its rows.
            const string flushTableScript = "CREATE PROCEDURE [dbo].[FlushTables] AS BEGIN       SET NOCOUNT ON        DECLARE     @TableName nvarchar(100)    DECLARE @SQL nvarchar(1000)     SELECT TABLE_NAME INTO #Temp FROM INFORMATION_SCHEMA.Tables     WHERE TABLE_TYPE = 'BASE TABLE'     AND TABLE_NAME NOT IN ('SecurityCenterVersion', 'FusionStream', 'Source', 'Certificate')        DECLARE tcursor CURSOR FOR SELECT TABLE_NAME FROM #Temp     OPEN tcursor     FETCH NEXT FROM tcursor INTO @TableName     WHILE @@FETCH_STATUS = 0  BEGIN       SET @SQL = 'DELETE FROM ' + @TableName       EXECUTE(@SQL)            FETCH NEXT FROM tcursor INTO @TableName       END      DELETE FROM Source    DELETE FROM Certificate    DELETE FROM FusionStream     CLOSE tcursor;    DEALLOCATE tcursor; END";

            const string executeFlushCommand = @"EXEC [dbo].[FlushTables]";
            const string dropProcedureCommand = @"DROP PROCEDURE [dbo].[FlushTables]";

            var bSuccess = true;
            string szOutput;
            // The three steps run in order whatever the earlier ones return, so a failed run still
            // tries to drop the procedure; the result is true only if all three succeed.
            if (!ExecuteQuery(flushTableScript, server, databaseName, out szOutput))
            {
                bSuccess = false;
                logger?.Warning?.Trace($"Error while executing createProcedure: {szOutput}");
            }
            if(!ExecuteQuery(executeFlushCommand, server, databaseName, out szOutput))
            {
                bSuccess = false;
                logger?.Warning?.Trace($"Error while executing executeProcedure: {szOutput}");
            }
            if (!ExecuteQuery(dropProcedureCommand, server, databaseName, out szOutput))
            {
                bSuccess = false;
                logger?.Warning?.Trace($"Error while executing dropProcedure: {szOutput}");
            }
            return bSuccess;
        }

        private static bool ExecuteQuery(string szScript, string szServer, string szNewDatabaseName, out string errorMessage)
        {
            try
            {
                // Any exception becomes a false result with its message as the error text, which
                // lets ExecuteFlushTables go on to its next step.
                return TSqlDatabaseHelper.ExecuteQuery(szScript, szServer, szNewDatabaseName, out errorMessage);
            }
            catch (System.Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        #endregion Helper
    }
}
