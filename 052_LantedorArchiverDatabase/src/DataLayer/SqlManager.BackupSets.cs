using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Archiver.Database.Query;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Utils;
using Microsoft.Ccr.Core;

namespace Lantedor.Archiver.Database.DataLayer
{
    /// <summary>
    ///     Handles SQL queries
    /// </summary>
    public partial class SqlManager : SessionActivity, ISqlManager, IArchiverDatabaseContainer
    {
        private sealed partial class LinqSelectors
        {
            internal UniqueSource GetGroupKey(IGrouping<UniqueSource, VideoFile> x)
            {
                return x.Key;
            }
            internal Dictionary<int, VideoFile> ToRowDictionary(
                IGrouping<UniqueSource, VideoFile> x)
            {
                // ToDictionary throws ArgumentException if two files in one group share a RowNo.
                return x.ToDictionary(y => y.RowNo);
            }
            internal bool IsDeleted(VideoFile value)
            {
                return value.Deleted;
            }
            internal UniqueSource GetEventSource(Event x)
            {
                return x.Source;
            }
            internal UniqueSource GetFileSource(VideoFile x)
            {
                return x.Source;
            }
            internal UniqueSource GetGroupSource(IGrouping<UniqueSource, VideoFile> y)
            {
                return y.Key;
            }
            internal List<VideoFile> ToFileList(IGrouping<UniqueSource, VideoFile> y)
            {
                return y.ToList();
            }
            internal long GetFileSize(VideoFile x)
            {
                return x.Size;
            }
            /// <summary>
            /// Reads through UniqueSource, so a null UniqueSource throws here.
            /// </summary>
            internal Guid GetCollection(UniqueSourceWithEmptinessState srcWithEmptiness)
            {
                return srcWithEmptiness.UniqueSource.Collection;
            }
            internal UniqueSource GetUniqueSource(UniqueSourceWithEmptinessState x)
            {
                return x.UniqueSource;
            }
            internal bool IsUpdateVideoFileQuery(SqlQuery x)
            {
                return x.QueryType == SqlQueryType.UpdateVideoFile;
            }
            internal VideoFile GetFile(
                UpdateVideoFileQuery x)
            {
                return x.File;
            }
        }

        /// <summary>
        /// CCR iterator task: the yield suspends until the asynchronous lookup posts its
        /// IAsyncResult to the port, so the caller's thread is never blocked. A result is always
        /// returned to the query, even when the lookup fails.
        /// </summary>
        protected virtual IEnumerator<ITask> GetBackupSets(GetBackupFilesQuery query)
        {
            Logger.TraceInformation("SqlManager: Get backup sets.");
            var port = new Port<IAsyncResult>();
            IAsyncResult asyncResult = null;
            // An empty collection list is sent when the query carries Guid.Empty, rather than a
            // list holding Guid.Empty. Results come oldest first, capped at MaxResults, excluding
            // custom locations.
            m_archiverDatabase.BeginGetData<BackupSet>(
                new BackupSetSearchCriteria
                {
                    CollectionIds =
                        query.CollectionGuid !=
                        Guid.Empty
                            ? Extensions
                               .ObjectToList(
                                   query
                                      .CollectionGuid)
                            : new List<Guid>(),
                    StartTime = query.StartTime,
                    EndTime = query.EndTime,
                    DateTimeAscending = true,
                    CustomLocation = false,
                    MaximumResultsCount = query.MaxResults
                },
                new List<UniqueSource>(0),
                port.Post,
                null);
            // Execution resumes here only after BeginGetData's callback posts to the port;
            // asyncResult is null until then, so EndGetData must not be called earlier.
            yield return port.Receive(result => asyncResult = result);

            List<BackupSet> backupSets;

            try
            {
                backupSets = ArchiverDatabase.EndGetData<BackupSet>(asyncResult);

                // The check keeps the sum and the string join from running when debug tracing is
                // off. Example: three sets of 1, 2 and 3 units give a count of 3 and a total of 6
                // before formatting.
                if (Logger.IsDebugEnabled)
                {
                    Logger.TraceDebug(new TraceEntry("Found {0} files, total size: {1}",
                        backupSets.Count, Utilities.FormatFileSize(backupSets.Sum(x => x.Size)))
                    {
                        DetailedMessage = " - " + backupSets.StringJoin("\n - ")
                    });
                }
            }
            catch (Exception ex)
            {
                Logger.TraceError(ex, "SqlManager: Error getting backup sets");
                // On any failure the query still gets a result, with an empty list, so its caller
                // is never left waiting; the error is only logged.
                backupSets = new List<BackupSet>();
            }

            ReturnQueryResult(query, new GetBackupFilesQueryResult(query, backupSets));
        }

        // The decompiled state machine ExecuteQueryStateMachine of an iterator only repeats the iterator that
        // SqlManager.QueryExecution.cs's ExecuteQuery holds in source form, and is left out of the build.
#if REPEAT_BUILT_ELSEWHERE
        private
            sealed partial class ExecuteQueryStateMachine :
                IEnumerator<ITask>,
                IDisposable,
                IEnumerator
        {

            private
                int
                state;
            private
                ITask
                current;
            public
                SqlManager
                owner;
            public
                SqlQuery
                query;
            private
                Stopwatch
                stopwatch;

            [DebuggerHidden]
            public ExecuteQueryStateMachine(int initialState)
            {
                // The state value selects where MoveNext resumes.
                state = initialState;
            }

            [DebuggerHidden]
            void IDisposable.Dispose()
            {
            }
        }
#endif
    }
}
