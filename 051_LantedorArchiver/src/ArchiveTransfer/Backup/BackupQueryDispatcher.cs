/*
 * Answers backup queries for one archiver agent by keeping a database cache of the G64x backup
 * files found on disk and then querying that cache. BeginQuery and BeginQueryBackupSets run
 * ProcessQuery on a background task and complete an async result, which EndQuery or
 * EndQueryBackupSets unwrap; each End call must receive the result of its matching Begin call.
 * When the cache is stale, or a custom folder is used, ProcessQuery rescans the folder. It inserts
 * newly found files and deletes entries whose files vanished through UpdateBackupCache, then reads
 * the matching rows back. The database, folder and refresh timestamp are shared state guarded by
 * one lock during refreshes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.IO;
using System.Runtime;

using Lantedor.Archiver.Common;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.Query;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.DataModel.DataSet;
using Lantedor.Diagnostics.Logging;
using Lantedor.Archiver.ArchiveTransfer.Common;
using Lantedor.Archiver.Entities.Interfaces;
using Lantedor.Video.IO;

namespace Lantedor.Archiver.ArchiveTransfer.Backup
{
    public class BackupQueryDispatcher
    {
        readonly Lantedor.Diagnostics.Logging.ILogger Logger;
        /// <summary>
        /// Id of this agent. A query aimed at a different destination agent returns nothing, and
        /// this id is written into every row BeginQuery builds.
        /// </summary>
        private readonly Guid m_guidAgent;

        private ArchiverDatabase m_database;
        /// <summary>
        /// UTC time of the last completed cache refresh. Its default, DateTime.MinValue, forces a
        /// rescan on the next query, and SetArchiverDatabase and SetBackupFolder reset it to that
        /// value.
        /// </summary>
        private DateTime m_lastCacheUpdate;
        /// <summary>
        /// Starts empty, so a query without its own custom folder finds no usable path and gets an
        /// empty list until SetBackupFolder is called.
        /// </summary>
        private string m_strBackupPath = "";
        /// <summary>
        /// Serializes cache refreshes in ProcessQuery with database swaps in SetArchiverDatabase.
        /// </summary>
        private readonly object m_lockLastCacheUpdate = new object();

        internal BackupQueryDispatcher(ArchiverDatabase database, Guid agentId)
        {
            Logger = GlobalLogManager.GetClassLogger(typeof(BackupQueryDispatcher));
            m_guidAgent = agentId;

            m_database = database;
        }

        public IAsyncResult BeginQuery(IArchiverBackupQuery query, AsyncCallback callback, object context)
        {
            // The result exists before the task starts, so the caller can hold it at once; the
            // task later completes it with either the filled data set or the exception.
            var asyncResult = new Lantedor.AsyncResult<DataSet>(callback, context);

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                // could be a long query, would allow a way to abort it
                var dsBackup = new VideoBackupDataSet();
                
                try
                {
                    foreach (var record in ProcessQuery(query.Cameras, query))
                    {
                        // Each backup set becomes one row tagged with this agent's id; the second
                        // column is always Guid.Empty here.
                        dsBackup._VideoBackupDataSet.AddVideoBackupDataSetRow(record.CollectionId, Guid.Empty, record.StartTime, record.EndTime, record.TimeZoneId, m_guidAgent, record.Path, record.RowNo, record.CollectionName);
                    }
                }
                catch(Exception ex)
                {
                    Logger.TraceError(ex, "Unhandled exception during backup query: " + query);
                    // The failure is stored in the async result rather than left on the task, and
                    // the method returns so the success completion below never runs.
                    asyncResult.Complete(ex);
                    return;
                }

                asyncResult.Complete(dsBackup);
            });

            return asyncResult;
        }

        /// <summary>
        /// Same flow as BeginQuery, but it completes with the BackupSet list itself and skips the
        /// data-set conversion.
        /// </summary>
        public IAsyncResult BeginQueryBackupSets(IArchiverBackupQuery query, AsyncCallback callback, object context)
        {
            var asyncResult = new Lantedor.AsyncResult<List<BackupSet>>(callback, context);

            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                List<BackupSet> dsBackup = null;

                try
                {
                    dsBackup = ProcessQuery(query.Cameras, query);
                }
                catch (Exception ex)
                {
                    Logger.TraceError(ex, "Unhandled exception during backup query: " + query);
                    asyncResult.Complete(ex);
                    return;
                }

                asyncResult.Complete(dsBackup);
            });

            return asyncResult;
        }

        public DataSet EndQuery(IAsyncResult asyncResult)
        {
            // The cast only accepts a result from BeginQuery; passing one from
            // BeginQueryBackupSets throws InvalidCastException, because the generic types differ.
            return ((Lantedor.AsyncResult<DataSet>)asyncResult).EndInvoke();
        }

        public List<BackupSet> EndQueryBackupSets(IAsyncResult asyncResult)
        {
            // Counterpart of BeginQueryBackupSets; the same matching rule applies.
            return ((Lantedor.AsyncResult<List<BackupSet>>)asyncResult).EndInvoke();
        }

        internal void SetArchiverDatabase(ArchiverDatabase archiverDatabase)
        {
            // Taking the refresh lock keeps a swap from landing in the middle of a cache rebuild.
            // Resetting the timestamp makes the next query rescan the folder into the new
            // database.
            lock (m_lockLastCacheUpdate)
            {
                m_database = archiverDatabase;
                m_lastCacheUpdate = DateTime.MinValue;
            }
        }

        internal void SetBackupFolder(string backupFolderPath)
        {
            // The comparison ignores case, so a path that differs only in letter case keeps the
            // current cache; only a real change forces a rescan.
            if (string.Compare(m_strBackupPath, backupFolderPath, StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                m_strBackupPath = backupFolderPath;
                m_lastCacheUpdate = DateTime.MinValue;
            }
        }

        private List<BackupSet> GetAllBackupSetsFromCache(bool fCustomLoc)
        {
            // Covers the whole time range, with no camera filter and no file path, for the given
            // location flag, so the result can be compared against the files on disk.
            var search = new BackupSetSearchCriteria(DateTime.MinValue, DateTime.MaxValue, DateTime.MinValue, fCustomLoc, null, string.Empty, QueryCriteria.SearchComparison.GreaterThanOrEqual, QueryCriteria.SearchComparison.LessOrEqual);
            var result = ArchiverDatabase.EndGetData<BackupSet>(m_database.BeginGetData<BackupSet>(search, new List<UniqueSource>(), null, null));

            return result;
        }

        private List<BackupSet> ProcessQuery(List<Guid> cameras, IArchiverBackupQuery query)
        {
            // Returns an empty list rather than an error when the folder is missing or the query
            // targets another agent. Errors outside the per-file handler, such as a failed insert,
            // propagate to the Begin methods.
            Guard.ArgumentNotNull(cameras, "cameras");
            Guard.ArgumentNotNull(query, "query");

            Logger.TraceInformation("Processing Query : " + query);
            var sw = new Stopwatch();
            sw.Start();

            // The custom folder is used only when it is set and differs, case-sensitively, from
            // the configured folder. In that case fCustomLoc keeps its cache entries apart from
            // those of the regular folder.
            string path = m_strBackupPath;
            bool fCustomLoc = false;
            if (!string.IsNullOrEmpty(query.CustomFolderPath) && query.CustomFolderPath != path)
            {
                path = query.CustomFolderPath;
                fCustomLoc = true;
            }

            var results = new List<BackupSet>();

            if (string.IsNullOrEmpty(path) || !System.IO.Directory.Exists(path))
            {
                Logger.TraceError(string.Format("Query failed because path '{0}' does not exist (query: {1})", path, query));
                return results;
            }

            // only the destination can run this query, backup sets are centralized on the server before importing
            if (query.DestinationAgentId != Guid.Empty && query.DestinationAgentId != m_guidAgent)
            {
                // This check runs after the folder test, so a missing folder is logged even for
                // queries meant for another agent; Guid.Empty as destination accepts any agent.
                return results;
            }

            lock (m_lockLastCacheUpdate)
            {
                bool fCacheUpdate = false;
                // Refresh when none has happened yet or the last one is older than one minute. For
                // example, a refresh at 10:00:00 UTC and a query at 10:00:45 reuse the regular
                // cache.
                if (m_lastCacheUpdate == DateTime.MinValue ||
                    DateTime.UtcNow - m_lastCacheUpdate > (new TimeSpan(0, 1, 0)))
                {
                    Logger.TraceDebug("Last cache update was at '" + m_lastCacheUpdate + "', refreshing...");
                    fCacheUpdate = true;
                }
                else if (fCustomLoc)
                {
                    // A custom folder is rescanned on every query, even while the regular cache is
                    // still fresh.
                    Logger.TraceDebug("Caching backup sets from '" + path + "'");
                    fCacheUpdate = true;
                }

                if (fCacheUpdate)
                {
                    // The recursive scan returns full paths, which are compared with the cached
                    // Path values as exact, case-sensitive strings. Files missing from the cache
                    // are opened and added; cache entries with no file left on disk are deleted.
                    var listFiles = System.IO.Directory.GetFiles(path, "*.g64x", SearchOption.AllDirectories);
                    var inCache = GetAllBackupSetsFromCache(fCustomLoc);
                    var listNotCached = listFiles.Except(inCache.Select(x => x.Path)).ToList();
                    var listCachedLost = inCache.Where(x => !listFiles.Contains(x.Path)).ToList();                   
                    var listHandled = new List<BackupSet>();

                    foreach (var strPath in listNotCached)
                    {
                        try
                        {
                            using (IG64xArchiveReader archiveReader = ArchiveFile.OpenG64xArchive(strPath))
                            {
                                // With EnforceBackupTypeCheck on, non-backup archives are skipped
                                // without being renamed. They stay uncached and are opened again
                                // at every refresh.
                                if (archiveReader.ArchiveType != G64xArchive.ArchiveType.Backup && ArchiveTransferStaticConfiguration.Instance.EnforceBackupTypeCheck)
                                    continue;

                                FileInfo fileInfo = new FileInfo(strPath);
                                string strTimeZoneId;
                                // Lantedor.Video.IO.Helpers.OmnicastTimezoneHashGenerator.TryGenerateTimeZoneId() will return 
                                // false if archive type is not backup.
                                if (archiveReader.ArchiveType != G64xArchive.ArchiveType.Backup || 
                                    !Lantedor.Video.IO.Helpers.OmnicastTimezoneHashGenerator.TryGenerateTimeZoneId(
                                    Lantedor.Video.IO.G64xArchive.BackupSpecificData.Deserialize(archiveReader.SpecificData).TimeZoneId, 
                                    out strTimeZoneId))
                                {
                                    if (archiveReader.ArchiveType == G64xArchive.ArchiveType.Backup)
                                    {
                                        // This is buggy when backup source is play back export that uses "undefined" timezone id. G64 will alway 
                                        // store "undefined" in that case and G64x will store a string because G64x was initially designed for Backup.
                                        Logger.TraceError("Could not generate the time zone string from the time zone hash.");
                                    }
                                    // Reached both for non-backup archives and for backup archives
                                    // whose time zone hash cannot be resolved; both fall back to
                                    // the local standard time zone name.
                                    strTimeZoneId = TimeZone.CurrentTimeZone.StandardName;
                                }
                                BackupSet backup = new BackupSet(archiveReader.EntityId, archiveReader.EntityName, 
                                    archiveReader.StartTime, archiveReader.EndTime, 
                                    fileInfo.CreationTimeUtc, fileInfo.Length, strPath, 
                                    strTimeZoneId, fCustomLoc) ;

                                // These checks turn unusable metadata into a FormatException, so
                                // the catch below handles it like an unreadable file. A file of
                                // 1024 bytes or less is also rejected.
                                if(backup.CollectionId == Guid.Empty)
                                    throw new FormatException("The collection Guid is null");
                                if(String.IsNullOrEmpty(backup.CollectionName))
                                    throw new FormatException("The collection name is null or empty");
                                if (backup.StartTime == DateTime.MinValue || backup.StartTime == DateTime.MaxValue)
                                    throw new FormatException(string.Format("The StartTime is invalid ({0})", backup.StartTime));
                                if (backup.EndTime == DateTime.MinValue || backup.EndTime == DateTime.MaxValue)
                                    throw new FormatException(string.Format("The EndTime is invalid ({0})", backup.EndTime));
                                if( backup.Size <= 1024)
                                    throw new FormatException(string.Format("The FileSize is too small ({0})", backup.Size));

                                listHandled.Add(backup);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.TraceWarning("BackupQueryDispatcher failed to open G64x backup file '" + strPath + "' (ex:" + ex + ")");

                            try
                            {
                                // Files that failed for reasons other than I/O get an _err suffix,
                                // so their names no longer end in .g64x and later scans skip them.
                                // An IOException leaves the file in place to be tried again at the
                                // next refresh, and any failure of the rename itself is ignored.
                                if (!(ex is IOException) && System.IO.File.Exists(strPath))
                                    System.IO.File.Move(strPath, strPath + "_err");
                            }
                            catch
                            {
                            }
                        }
                    }
                    Logger.TraceInformation("There is {0} files in the '{1}' folder and {2} cached; {3} will be removed from cache and {4}/{5} will be added.",
                                            listFiles.Length, path, inCache.Count, listCachedLost.Count, listHandled.Count, listNotCached.Count);
                    // Inserts and deletes go to the database in batches of at most 150 each. For
                    // example, 320 new and 40 lost sets take three passes: 150/40, then 150/0,
                    // then 20/0. The do-while runs once even with nothing to do, and
                    // UpdateBackupCache answers that pass with 0.
                    int backupSetUpdateCount = 0;
                    do
                    {
                        // build a query with the info
                        backupSetUpdateCount += UpdateBackupCache(listHandled.Take(150).ToList(), listCachedLost.Take(150).ToList(), null, null);

                        listHandled.RemoveRange(0, Math.Min(150, listHandled.Count));
                        listCachedLost.RemoveRange(0, Math.Min(150, listCachedLost.Count));
                    }
                    while (listHandled.Any() || listCachedLost.Any());

                    Logger.TraceInformation("{0} database entries were successfuly updated!", backupSetUpdateCount);
 
                    // Set only after every batch has succeeded. An insert failure throws out of
                    // the loop and leaves the old timestamp, so the next query rescans.
                    m_lastCacheUpdate = DateTime.UtcNow;
                }
            }

            // Results always come from the database, whether or not a refresh ran. They are
            // filtered by the query times, by the cameras mapped through ToVideoEncoderId and by
            // the location flag.
            results = QueryBackupSets(query.StartTime, query.EndTime, query.CreationTime, cameras.Select(x => x.ToVideoEncoderId()).ToList(), fCustomLoc, string.Empty);
            Logger.TracePerformance(new TraceEntry { Message = "Query completed in " + sw.Elapsed.TotalSeconds + " seconds", Context = query.ToString() });
            // The per-result listing walks the whole list, so it is built only when debug tracing
            // is on.
            if (Logger.IsDebugEnabled)
            {
                var sbResult = new StringBuilder();
                foreach (var result in results)
                {
                    sbResult.AppendLine("\t- " + result);
                }
                Logger.TraceDebug(new TraceEntry { Message = "Found " + results.Count + " results...", DetailedMessage = sbResult.ToString() });
            }
            return results;
        }

        private List<BackupSet> QueryBackupSets(DateTime startTime, DateTime endTime, DateTime creationTime, List<Guid> cameras, bool fCustomLoc, string filePath)
        {
            var search = new BackupSetSearchCriteria(startTime, endTime, creationTime, fCustomLoc, cameras, filePath, QueryCriteria.SearchComparison.GreaterThanOrEqual, QueryCriteria.SearchComparison.LessOrEqual);
            var result = ArchiverDatabase.EndGetData<BackupSet>(m_database.BeginGetData<BackupSet>(search, new List<UniqueSource>(), null, null));

            return result;
        }

        private int UpdateBackupCache(List<BackupSet> listNotCached, List<BackupSet> listCachedLost, AsyncCallback callback, object state)
        {
           // Runs the insert and the delete for one batch and returns inserted plus deleted; with
           // both lists empty it does nothing and returns 0.
           int nTotalInserted = 0, nTotalDeleted = 0;

           if (listNotCached.Any() || listCachedLost.Any())
           {
               var asyncSetTask = new List<Action>();
               // An insert failure is captured here and rethrown once Parallel.Invoke has waited
               // for both actions. The caller therefore gets the original exception rather than an
               // AggregateException.
               Exception exception = null;
               if( listNotCached.Any())
               asyncSetTask.Add(() => {
                   try
                   {
                       nTotalInserted = ArchiverDatabase.EndInsertData(m_database.BeginInsertData(listNotCached, null, null));
                   }
                   catch (Exception ex)
                   {
                       exception = ex;
                   }
               });

               if (listCachedLost.Any())
               asyncSetTask.Add(() => {
                   try
                   {
                       nTotalDeleted = ArchiverDatabase.EndDeleteData(m_database.BeginDeleteData(listCachedLost, null, null));
                   }
                   catch (Exception)
                   {
                       // it is expected that certain backup sets could not be deleted if the database has
                       // restrictions on FK relationship with the bakup sets (ex: import logs or other
                       // tables).
                       nTotalDeleted = 0;
                   }
               });

               // Blocks until both the insert and the delete have finished, so the counts read
               // below are final.
               System.Threading.Tasks.Parallel.Invoke(asyncSetTask.ToArray());

               if (exception != null)
                throw exception;
           }

           return nTotalInserted + nTotalDeleted;
        }
    }
}
