#region

using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Platform;
using Lantedor.Utils;
using Microsoft.Ccr.Core;
using System.Configuration;

#endregion

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    /// This object will execute database calls and return the related data
    /// </summary>
    public partial class SqlManager : SessionActivity, ISqlManager, IArchiverDatabaseContainer
    {
        #region Fields

        // The pending queries and the connected flag are SqlManager.cs's (one copy each); this
        // revision's database handler, connection string and constructor from (ILogger, string,
        // IServiceProvider) belong to a core that SqlManager.cs replaces, and are left out.
        private bool m_configurationLoaded;

        #endregion


        #region Event processing

        /// <summary>
        /// Adds the query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        public ITask AddQuery(SqlQuery query)
        {
            // Each query is wrapped in its own task, so an exception in one query's handler stays
            // within that task instead of stopping the queue.
            return new SafeIterativeTask<SqlQuery>(query, ExecuteQuery);
        }

        /// <summary>
        /// Executes the query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns></returns>
        private IEnumerator<ITask> ExecuteQuery(SqlQuery query)
        {
            // The stopwatch covers dispatch of the query's handler task and ends just before
            // tracing, but excludes the integrity check and the pending-query drain.
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // While the database is down, a query is either answered at once with the empty result
            // chosen by IsQueryNeedImmediateReply, or parked in m_pendingQueries; it is never
            // both. Parked queries are only picked up again through CheckPendingQueries.
            if (!m_databaseConnected)
            {
                //If database is not available, return an empty dataset first.
                var immediateReply = IsQueryNeedImmediateReply(query);
                if (immediateReply != null)
                {
                    ReturnQueryResult(query, immediateReply);
                    Logger.TraceInformation("SqlManager: Database not connected. Returning empty result to query {0}.", query.QueryType);
                }
                else
                {
                    Logger.TraceInformation("SqlManager: Database not connected. Adding query {0} to pending queries.", query.QueryType);
                    m_pendingQueries.Add(query);
                }
                // Nothing below runs for a disconnected database, so no timing trace, integrity
                // check or pending-query drain happens on this path.
                yield break;
            }

            // A query whose runtime type does not match its QueryType fails the cast and is
            // dropped without a reply; a QueryType missing from this switch is likewise ignored.
            switch (query.QueryType)
            {
                case SqlQueryType.AddVideoFile:
                    {
                        var info = query as AddVideoFileQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<AddVideoFileQuery>(info, AddVideoFile);
                    }
                    break;
                case SqlQueryType.AddEvent:
                    {
                        var info = query as AddEventQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<AddEventQuery>(info, AddEvent);
                    }
                    break;
                case SqlQueryType.UpdateEvent:
                    {
                        var info = query as UpdateEventQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<UpdateEventQuery>(info, UpdateEvent);
                    }
                    break;
                case SqlQueryType.UpdateVideoFile:
                    {
                        var info = query as UpdateVideoFileQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<UpdateVideoFileQuery>(info, BeginUpdateVideoFile);
                    }
                    break;
                case SqlQueryType.DeleteEvent:
                    {
                        var info = query as DeleteEventQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<DeleteEventQuery>(info, DeleteEvent);
                    }
                    break;
                case SqlQueryType.DeleteVideoFiles:
                    {
                        var info = query as DeleteVideoFilesQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<DeleteVideoFilesQuery>(info, DeleteVideoFiles);
                    }
                    break;
                case SqlQueryType.DeleteExpiredEvents:
                    {
                        var info = query as DeleteExpiredEventsQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<DeleteExpiredEventsQuery>(info, DeleteExpiredEvents);
                    }
                    break;
                case SqlQueryType.GetSources:
                    {
                        var info = query as GetSourcesQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetSourcesQuery>(info, DoGetSources);
                    }
                    break;
                case SqlQueryType.GetCollections:
                    {
                        var info = query as GetCollectionsQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetCollectionsQuery>(info, ExecuteGetCollectionsQuery);
                    }
                    break;
                case SqlQueryType.GetAllVideoFiles:
                    {
                        var info = query as GetAllVideoFilesQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetAllVideoFilesQuery>(info, ExecuteAllVideoFilesQuery);
                    }
                    break;
                case SqlQueryType.GetVideoFileFromPath:
                    {
                        var info = query as GetVideoFileFromPathQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetVideoFileFromPathQuery>(info, DoGetVideoFileFromPath);
                    }
                    break;
                case SqlQueryType.GetVideoFilesToDelete:
                    {
                        var info = query as GetVideoFilesToDeleteQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetVideoFilesToDeleteQuery>(info, GetVideoFilesToDelete);
                    }
                    break;
                case SqlQueryType.GetExpiredVideoFiles:
                    {
                        var info = query as GetExpiredVideoFilesQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetExpiredVideoFilesQuery>(info, ExecuteExpiredVideoFilesQuery);
                    }
                    break;
                case SqlQueryType.GetLostVideoFiles:
                    {
                        var info = query as GetLostVideoFilesQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetLostVideoFilesQuery>(info, ExecuteGetLostVideoFilesQuery);
                    }
                    break;
                case SqlQueryType.CheckForGhostArchives:
                    {
                        var info = query as CheckForGhostArchivesQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<CheckForGhostArchivesQuery>(info, CheckForGhostArchives);
                    }
                    break;
                case SqlQueryType.GetProtectionInfo:
                    {
                        var info = query as GetProtectionInfoQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetProtectionInfoQuery>(info, ExecuteGetProtectionInfoQuery);
                    }
                    break;
                case SqlQueryType.ProtectVideoFile:
                    {
                        var info = query as ProtectVideoFileQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<ProtectVideoFileQuery>(info, ProtectVideoFiles);
                    }
                    break;
                case SqlQueryType.TransferVideo:
                    {
                        var info = query as TransferVideoQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<TransferVideoQuery>(info, TransferVideo);
                    }
                    break;
                case SqlQueryType.UnprotectVideoFile:
                    {
                        var info = query as UnprotectVideoFileQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<UnprotectVideoFileQuery>(info, UnprotectVideoFiles);
                    }
                    break;
                case SqlQueryType.GetDiskUsage:
                    {
                        var info = query as GetDiskUsageQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetDiskUsageQuery>(info, ExecuteDiskUsageQuery);
                    }
                    break;
                case SqlQueryType.GetEncoderStats:
                    {
                        var info = query as GetEncoderStatsQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetEncoderStatsQuery>(info, ExecuteEncoderStatsQuery);
                    }
                    break;
                case SqlQueryType.UpdateBlockingInfo:
                    {
                        var info = query as UpdateBlockingInfoQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<UpdateBlockingInfoQuery>(info, UpdateBlockingInfo);
                    }
                    break;
                case SqlQueryType.GetBackupSetFilesToDelete:
                    {
                        var info = query as GetBackupFilesQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetBackupFilesQuery>(info, GetBackupSets);
                    }
                    break;
                case SqlQueryType.DeleteBackupSetFiles:
                    {
                        var info = query as DeleteBackupSetsQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<DeleteBackupSetsQuery>(info, DeleteBackupSets);
                    }
                    break;
                case SqlQueryType.DeleteEmptySource:
                    {
                        var info = query as DeleteEmptySourceQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<DeleteEmptySourceQuery>(info, DeleteEmptySource);
                    }
                    break;
                case SqlQueryType.DeleteEmptyCollection:
                    {
                        var info = query as DeleteEmptyCollectionQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<DeleteEmptyCollectionQuery>(info, DeleteEmptyCollection);
                    }
                    break;
                case SqlQueryType.GetExcessiveRetentionEvent:
                    {
                        var info = query as GetExcessiveRetentionEventQuery;
                        if (info != null)
                            yield return new SafeIterativeTask<GetExcessiveRetentionEventQuery>(info, ExecuteGetExcessiveRetentionEventQuery);
                    }
                    break;
            }

            stopWatch.Stop();

            // Queries finishing under one millisecond are not traced, to keep the log from filling
            // with trivial entries.
            if (stopWatch.ElapsedMilliseconds > 0)
            {
                // Trace simple information about the treating time for this query
                Logger.TraceInformation("SqlManager: Treating query {0} from source {1} in {2} ms ({3}).", query.QueryType, query.Source, stopWatch.ElapsedMilliseconds, query.QueryTime.ToLogTime());
            }

            // Integrity checks are skipped for inserts and video file updates even when requested,
            // so the high-volume write path does not trigger a check on every call.
            if (query.CheckDatabaseIntegrity && (query.QueryType != SqlQueryType.AddEvent && query.QueryType != SqlQueryType.AddVideoFile && query.QueryType != SqlQueryType.UpdateVideoFile))
            {
                yield return new SafeIterativeTask(CheckDatabaseIntegrity);
            }

            // Runs after every query handled while connected, so queries parked during an outage
            // are retried once the connection is back.
            CheckPendingQueries();
        }

        #endregion

        #region Callbacks

        // OnSqlCallback below is the other revision's: it reads a reply port from a single query
        // as the async state, which this checkout's queries do not carry (its batched video file
        // update passes the list of its queries). SqlManager.Handlers.cs holds this checkout's.
#if SQLMANAGER_OTHER_REVISION
        /// <summary>
        /// Calls the deferred sql callback.
        /// </summary>
        /// <param name="asyncResult">The async result.</param>
        /// <returns></returns>
        private IEnumerator<ITask> OnSqlCallback(IAsyncResult asyncResult)
        {
            // The reply port carries either a success value, which needs no handling, or an
            // exception, which is only logged here and never rethrown to the caller.
            yield return Arbiter.Choice((asyncResult.AsyncState as SqlQuery).CallBackReplyPort,
                                             delegate { },
                                             delegate(Exception e)
                                             {
                                                 LogError("SqlManager: Unhandled exception occurred: {0}", e.ToDetailedString());
                                             });
        }

#endif
        #endregion

        #region IArchiverDatabaseContainer Members

        /// <summary>
        /// Gets the user.
        /// </summary>
        public string UserId
        {
            get
            {
                return m_databaseConfiguration.DatabaseUser;
            }
        }

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <value>The password.</value>
        public string Password
        {
            get { return "<DATABASE_PASSWORD>"; }
        }

        /// <summary>
        /// Called when [sql exception occurred].
        /// </summary>
        /// <param name="sqlException">The SQL exception.</param>
        public void OnSqlExceptionOccurred(SqlException sqlException)
        {
            // Marking the database disconnected first means queries arriving after this point are
            // parked or answered empty instead of hitting the failed connection.
            m_databaseConnected = false;
            // The state machine goes back to startup and reconnects, rather than this thread that
            // saw the SQL error.
            var databaseLayer = m_archiverDatabaseLayer;
            if (databaseLayer != null)
            {
                databaseLayer.ResetStateMachine();
            }
        }

        /// <summary>
        /// Dumps the database.
        /// </summary>
        /// <param name="dumpFolderPath">The path of the dump folder.</param>
        public void DumpDatabase(string dumpFolderPath)
        {
            if (System.IO.Directory.Exists(dumpFolderPath) == false)
            {
                LogError("SqlManager: Cannot dump database, the directory '{0}' does not exist.", dumpFolderPath);
                return;
            }

            // This dump connects with integrated security to ArchiverDBServer and ArchiverDBName,
            // not through ConnectionString, so it runs under the identity of the calling process.
            var connectionString = string.Format("Data Source={0};Initial Catalog={1}; Integrated Security=True;TimeOut={2}; Timestamp=False;",
                                                 ArchiverDBServer, ArchiverDBName, DatabaseDumpTimeout);
            // The database name is placed inside square brackets, so any closing bracket in it is
            // doubled to keep the name a single quoted identifier; a null name becomes an empty
            // string rather than throwing.
            var query = string.Format("BACKUP DATABASE [{0}] TO DISK = @diskPath WITH NOFORMAT, INIT", (ArchiverDBName ?? string.Empty).Replace("]", "]]"));

            using (System.Data.SqlClient.SqlConnection connection = new System.Data.SqlClient.SqlConnection(connectionString))
            using (SqlCommand command = new SqlCommand(query, connection))
            {
                // Prepare the command
                command.CommandTimeout = DatabaseDumpTimeout;
                // The backup path goes in as a parameter rather than being formatted into the
                // statement, so folder names containing quotes cannot change the BACKUP command.
                // Example: folder "D:\Dumps" and database "Archive" give "D:\Dumps\Archive.bak".
                command.Parameters.AddWithValue("@diskPath", string.Format("{0}\\{1}.bak", dumpFolderPath, ArchiverDBName));

                // Both branches break, so the connection is attempted once; on failure the thread
                // sleeps one second and execution falls through to the command, whose failure is
                // then logged by the catch below.
                while (true)
                {
                    try
                    {
                        connection.Open();
                        break;
                    }
                    catch (Exception ex)
                    {
                        LogError("SqlManager: Exception opening the connection to the database to dump it: {0}.", ex.ToString());
                        Thread.Sleep(1000);
                        break;
                    }
                }

                try
                {
                    var result = command.ExecuteNonQuery();
                    Logger.TraceInformation("SqlManager: Database dumped successfully. Return value: {0}.", result);
                }
                catch (Exception ex)
                {
                    LogError("SqlManager: Could not dump the database: {0}.", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Dumps the residual data.
        /// </summary>
        /// <param name="dumpFolderPath">The dump folder path.</param>
        /// <param name="outputFile">The output file.</param>
        public void DumpResidualData(string dumpFolderPath, out string outputFile)
        {
            // This variant cannot dump residual data; callers receive an empty outputFile and an
            // error log entry rather than an exception.
            LogError("SqlManager: Cannot dump residual data, not supported in the Microsoft SQL Server version of the Archiver.");
            outputFile = string.Empty;
            return;
        }

        /// <summary>
        /// Retrieves the database queue.
        /// </summary>
        public DispatcherQueue DatabaseQueue
        {
            get
            {
                return Queue;
            }
        }

        /// <summary>
        /// Loads the configuration.
        /// </summary>
        /// <param name="isDbNewlyCreated">if set to <c>true</c> [is db newly created].</param>
        public void LoadConfiguration(bool isDbNewlyCreated)
        {
            // Only the loaded flag is set; isDbNewlyCreated has no effect here.
            m_configurationLoaded = true;
        }

        /// <summary>
        /// Reconnects this instance to the database.
        /// </summary>
        public void Reconnect()
        {
            // The state machine reconnects with the configured database settings.
            m_archiverDatabaseLayer.ResetStateMachine();
        }

        #endregion
    }
}
