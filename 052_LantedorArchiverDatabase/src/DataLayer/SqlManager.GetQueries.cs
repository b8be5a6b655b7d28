using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Lantedor.Archiver.Database.Data;
using Lantedor.Archiver.Database.DataLayer.Queries;
using Lantedor.Archiver.Database.Query;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.VideoSurveillance.Common;
using Microsoft.Ccr.Core;
using Environment = System.Environment;
using UniqueSource = Lantedor.Archiver.Database.Data.UniqueSource;

namespace Lantedor.Archiver.Database.DataLayer
{
    [DebuggerDisplay("{Name}")]
    public partial class SqlManager : SessionActivity, ISqlManager, IArchiverDatabaseContainer
    {
        /// <summary>
        /// Starts the query as a CCR iterator. The caller gets no return value; the result always
        /// arrives through ReturnQueryResult, including on invalid input or database failure.
        /// </summary>
        public void GetAllVideoFiles(GetAllVideoFilesQuery query)
        {
            TaskEnumerator(ExecuteAllVideoFilesQuery(query), $"{Name} query {query.QueryType}");
        }

        /// <summary>
        /// Pattern shared by every Execute method here: Begin posts its IAsyncResult to a private
        /// port, and the yielded Receive suspends the iterator until that post arrives. EndGetData
        /// runs only after resumption, so it never blocks a dispatcher thread.
        /// </summary>
        private IEnumerator<ITask> ExecuteAllVideoFilesQuery(GetAllVideoFilesQuery query)
        {
            // A missing or invalid source is answered at once with a result built without a file
            // list, and the database is never touched.
            if (query.Source == null || !query.Source.IsValid())
            {
                Logger.TraceWarning($"Invalid source for query : {query.QueryType}");
                ReturnQueryResult(query, new GetAllVideoFilesQueryResult(query));
                yield break;
            }

            Logger.TraceInformation("SqlManager: Get all video files for source {0}.", query.Source);
            var portCallback = new Port<IAsyncResult>();
            // The empty criteria object leaves the single source as the only restriction, so every
            // file recorded for it is returned.
            m_archiverDatabase.BeginGetData<VideoFile>(new VideoFileSearchCriteria(), new List<UniqueSource> { query.Source }, portCallback.Post, null);
            IAsyncResult asyncResult = null;
            yield return portCallback.Receive(ar => asyncResult = ar);

            // A failed read is logged and answered with an empty list, so consumers cannot tell
            // "no files" from "lookup failed".
            IList<VideoFile> videoFiles;
            try
            {
                videoFiles = ArchiverDatabase.EndGetData<VideoFile>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, $"SqlManager: Error getting all video files for source {query.Source}.");
                videoFiles = new List<VideoFile>();
            }
            ReturnQueryResult(query, new GetAllVideoFilesQueryResult(query, videoFiles));
        }

        public void GetCollections(GetCollectionsQuery query)
        {
            TaskEnumerator(ExecuteGetCollectionsQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteGetCollectionsQuery(GetCollectionsQuery query)
        {
            // Without criteria there is nothing to search, so an empty list is returned and no
            // database call is made.
            if (query.CollectionSearchCriteria == null)
            {
                Logger.TraceWarning($"Invalid sourcefilter for query : {query.QueryType}");
                ReturnQueryResult(query, new GetCollectionsQueryResult(query, new List<CollectionIdWithEmptinessState>()));
                yield break;
            }

            // The guard keeps the criteria's ToString from running when information tracing is
            // off.
            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation("SqlManager: Get all collections for filter {0}", query.CollectionSearchCriteria.ToString());
            }
            var portCallback = new Port<IAsyncResult>();
            // The empty source list means the collection criteria alone decide what is returned.
            m_archiverDatabase.BeginGetData<CollectionIdWithEmptinessState>(query.CollectionSearchCriteria, new List<UniqueSource>(), portCallback.Post, null);
            IAsyncResult asyncResult = null;
            yield return portCallback.Receive(ar => asyncResult = ar);

            List<CollectionIdWithEmptinessState> result;
            try
            {
                result = ArchiverDatabase.EndGetData<CollectionIdWithEmptinessState>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, $"SqlManager: Error getting all collections for filter {query.CollectionSearchCriteria.ToString()}.");
                result = new List<CollectionIdWithEmptinessState>();
            }
            ReturnQueryResult(query, new GetCollectionsQueryResult(query, result));
        }

        public void GetDiskUsage(GetDiskUsageQuery query)
        {
            TaskEnumerator(ExecuteDiskUsageQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteDiskUsageQuery(GetDiskUsageQuery query)
        {
            Logger.TraceInformation("SqlManager: Get disk usage.");
            var portCallback = new Port<IAsyncResult>();
            // Only the enabled disks restrict this query; no source list is passed.
            m_archiverDatabase.BeginGetData<DiskUsage>(new DiskUsageSearchCriteria(query.EnabledDisks), null, portCallback.Post, null);
            IAsyncResult asyncResult = null;
            yield return portCallback.Receive(ar => asyncResult = ar);

            IList<DiskUsage> result;
            try
            {
                result = ArchiverDatabase.EndGetData<DiskUsage>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: Error getting disk usages.");
                result = new List<DiskUsage>();
            }
            ReturnQueryResult(query, new GetDiskUsageQueryResult(query, result));
        }

        public void GetEncoderDatabaseStats(GetEncoderStatsQuery query)
        {
            TaskEnumerator(ExecuteEncoderStatsQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteEncoderStatsQuery(GetEncoderStatsQuery query)
        {
            Logger.TraceInformation("SqlManager: Get disk usage.");
            var portCallback = new Port<IAsyncResult>();
            m_archiverDatabase.BeginGetData<EncoderStat>(new EncoderStatSearchCriteria(query.EnabledDisks), null, portCallback.Post, null);
            IAsyncResult asyncResult = null;
            yield return portCallback.Receive(ar => asyncResult = ar);

            List<EncoderStat> result;
            try
            {
                result = ArchiverDatabase.EndGetData<EncoderStat>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: Error getting encoder stats");
                result = new List<EncoderStat>();
            }
            ReturnQueryResult(query, new GetEncoderStatsQueryResult(query, result));
        }

        public void GetExcessiveRetentionEvent(GetExcessiveRetentionEventQuery query)
        {
            TaskEnumerator(ExecuteGetExcessiveRetentionEventQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteGetExcessiveRetentionEventQuery(GetExcessiveRetentionEventQuery query)
        {
            var portCallback = new Port<IAsyncResult>();
            // Asks for the first ExcessiveRetention event for each source in the time map.
            m_archiverDatabase.BeginGetFirstEvent(query.TimeMap, new[] { EventName.ExcessiveRetention }, true, portCallback.Post, null);
            IAsyncResult asyncResult = null;
            yield return portCallback.Receive(ar => asyncResult = ar);
            try
            {
                var events = ArchiverDatabase.EndGetData<Event>(asyncResult);
                // The final flag is false on success and true on failure. ToDictionary keys on
                // Source, so a second event for the same source throws inside the try and takes
                // the failure path.
                ReturnQueryResult(query, new GetExcessiveRetentionEventQueryResult(query, events.ToDictionary(x => x.Source), false));
            }
            catch (Exception e)
            {
                Logger.TraceWarning(e, "Failed to get the ExcessiveRetention event");
                // On failure the dictionary is null rather than empty. Consumers must check the
                // flag before reading it.
                ReturnQueryResult(query, new GetExcessiveRetentionEventQueryResult(query, null, true));
            }
        }

        /// <summary>
        /// Gets all the expired video files.
        /// </summary>
        /// <param name="query">The query.</param>
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "Lantedor.Platform.Logger.Log.TraceWarning(System.String,System.String)", Justification = "Need to return back the query result.")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We need to catch all exceptions.")]
        public void GetExpiredVideoFiles(GetExpiredVideoFilesQuery query)
        {
            TaskEnumerator(ExecuteExpiredVideoFilesQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteExpiredVideoFilesQuery(GetExpiredVideoFilesQuery query)
        {
            // The log counts entries in the time map, which is the number of sources queried.
            Logger.TraceInformation("SqlManager: Get expired video files for {0} sources .", query.TimeMap.Count);
            var portCallback = new Port<IAsyncResult>();
            m_archiverDatabase.BeginGetExpiredVideoFiles(query.TimeMap, portCallback.Post, null);
            IAsyncResult asyncResult = null;
            yield return portCallback.Receive(ar => asyncResult = ar);

            List<VideoFile> result;
            try
            {
                // A failure yields an empty list, which becomes an empty dictionary below.
                result = ArchiverDatabase.EndGetData<VideoFile>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, $"SqlManager: Error getting expired video files for source {query.Source}.");
                result = new List<VideoFile>();
            }
            // Files are grouped per source. For example, three files from source A and one from B
            // give two entries, with lists of three and one.
            ReturnQueryResult(query, new GetExpiredVideoFilesQueryResult(query, result.GroupBy(x => x.Source).ToDictionary(y => y.Key, y => y.ToList())));
        }

        public void GetLostVideoFiles(GetLostVideoFilesQuery query)
        {
            TaskEnumerator(ExecuteGetLostVideoFilesQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteGetLostVideoFilesQuery(GetLostVideoFilesQuery query)
        {
            Logger.TraceInformation("SqlManager: Get lost video files.");
            var lostFiles = new List<VideoFile>();
            IAsyncResult asyncResult = null;
            var portCallback = new Port<IAsyncResult>();
            // The start, end and third time bounds are MinValue and MaxValue, so no time range is
            // excluded. Only the enabled disks and the Lost flag narrow the search.
            var criteria = new VideoFileSearchCriteria(DateTime.MinValue, DateTime.MaxValue, DateTime.MaxValue, QueryCriteria.SearchComparison.GreaterOrEqual, QueryCriteria.SearchComparison.LessOrEqual, QueryCriteria.SearchComparison.Less) { Disks = query.EnabledDisks, Lost = true };
            // With an empty source list, lost files from every source are considered.
            m_archiverDatabase.BeginGetData<VideoFile>(criteria, new List<UniqueSource>(), portCallback.Post, null);
            yield return portCallback.Receive(ar => asyncResult = ar);
            try
            {
                lostFiles.AddRange(ArchiverDatabase.EndGetData<VideoFile>(asyncResult));
                // The per-file listing is built only when debug tracing is on and something was
                // found, because joining every file into one string can be costly.
                if (Logger.IsDebugEnabled && lostFiles.Any())
                {
                    Logger.TraceDebug(new TraceEntry($"Got lost video files, Count={lostFiles.Count}") { DetailedMessage = $" - {lostFiles.StringJoin("\n - ")}" });
                }
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: Error getting lost video files. Adding to pending queries.");
                // Any partial data is discarded and an empty list is reported.
                lostFiles = new List<VideoFile>();
            }
            ReturnQueryResult(query, new GetLostVideoFilesQueryResult(query, lostFiles));
        }

        public void GetProtectionInfo(GetProtectionInfoQuery query)
        {
            TaskEnumerator(ExecuteGetProtectionInfoQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteGetProtectionInfoQuery(GetProtectionInfoQuery query)
        {
            Logger.TraceInformation("SqlManager: Get protection info.");
            var portCallback = new Port<IAsyncResult>();
            // Protection info is filtered by enabled disks only, across all sources.
            m_archiverDatabase.BeginGetData<ProtectionInfo>(new ProtectionInfoSearchCriteria(query.EnabledDisks), new List<UniqueSource>(), portCallback.Post, null);
            IAsyncResult asyncResult = null;
            yield return portCallback.Receive(ar => asyncResult = ar);
            List<ProtectionInfo> protectionInfos;
            try
            {
                protectionInfos = ArchiverDatabase.EndGetData<ProtectionInfo>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: Error getting protection infos. Adding to pending queries.");
                protectionInfos = new List<ProtectionInfo>();
            }
            ReturnQueryResult(query, new GetProtectionInfoQueryResult(query, protectionInfos));
        }

        // GetSources and ExecuteGetSourcesQuery below are written against another revision's
        // GetSourcesQuery (several search criteria, filter flags, archiving sources) and its
        // extent results, which this checkout does not hold; SqlManager.SourceAndFileQueries.cs's DoGetSources
        // answers this checkout's GetSourcesQuery. They stay out of the build.
#if SQLMANAGER_OTHER_REVISION
        public void GetSources(GetSourcesQuery query)
        {
            TaskEnumerator(ExecuteGetSourcesQuery(query), $"{Name} query {query.QueryType}");
        }

        private IEnumerator<ITask> ExecuteGetSourcesQuery(GetSourcesQuery query)
        {
            Logger.TraceInformation("SqlManager: Get all sources.");

            var extentsPortCallback = new Port<IAsyncResult>();
            var uniqueSourcesPortCallback = new Port<IAsyncResult>();
            var sourceEncoderPortCallback = new Port<IAsyncResult>();

            // Every criteria object is forced to ascending order before use. Note that this
            // mutates the caller's query objects.
            foreach (var criteria in query.SearchCriteria)
            {
                criteria.IsDescending = false;
            }

            var includeDisabledEncoders = (query.FilterFlags & Common.Enums.GetSourceFilterFlags.IncludeDisabledEncoders) == Common.Enums.GetSourceFilterFlags.IncludeDisabledEncoders;

            // All three reads are started before the first yield, so they run concurrently. Only
            // the first criteria object is sent to the database; First() throws if the collection
            // is empty.
            m_archiverDatabase.BeginGetData<Extent>(query.SearchCriteria.First(), null, extentsPortCallback.Post, null);
            m_archiverDatabase.BeginGetData<UniqueSource>(query.SearchCriteria.First(), null, uniqueSourcesPortCallback.Post, null);
            m_archiverDatabase.BeginGetData<KeyValuePair<UniqueSource, KeyValuePair<Guid, ReachabilityType>>>(query.SearchCriteria.First(), null, sourceEncoderPortCallback.Post, null);

            List<Extent> extentsList = null;
            List<UniqueSource> sourcesList = null;
            List<KeyValuePair<UniqueSource, KeyValuePair<Guid, ReachabilityType>>> uniqueSourcesWithEncoder = null;
            IAsyncResult asyncResult = null;

            // Each read has its own port, so receiving in this fixed order is correct whichever
            // read finishes first. asyncResult is reused, so each EndGetData must run before the
            // next yield overwrites it.
            yield return extentsPortCallback.Receive(ar => asyncResult = ar);
            try
            {
                extentsList = Lantedor.Archiver.Database.ArchiverDatabase.EndGetData<Extent>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: Error getting extents.");
                extentsList = new List<Extent>();
            }
            yield return uniqueSourcesPortCallback.Receive(ar => asyncResult = ar);
            try
            {
                sourcesList = Lantedor.Archiver.Database.ArchiverDatabase.EndGetData<UniqueSource>(asyncResult);
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: Error getting sources.");
                sourcesList = new List<UniqueSource>();
            }
            yield return sourceEncoderPortCallback.Receive(ar => asyncResult = ar);
            try
            {
                uniqueSourcesWithEncoder = Lantedor.Archiver.Database.ArchiverDatabase.EndGetData<KeyValuePair<UniqueSource, KeyValuePair<Guid, ReachabilityType>>>(asyncResult).ToList();
            }
            catch (Exception ex)
            {
                Logger.TraceWarning(ex, "SqlManager: Error getting source encoders.");
                uniqueSourcesWithEncoder = new List<KeyValuePair<UniqueSource, KeyValuePair<Guid, ReachabilityType>>>();
            }
            
            IEnumerable<ExtentInfo> sourcesExtent;
            // This Select is deferred. Every enumeration of sourcesExtent, including the three
            // uses below, builds fresh ExtentInfo objects from extentsList.
            sourcesExtent = extentsList.Select(extent => new ExtentInfo(extent.Source, extent.Start, extent.End));

            // Filter out sources info if we have one or more archiving source filter that includes this source.
            IEnumerable<UniqueSource> filteredSources = null;
            IEnumerable<ExtentInfo> filteredExtents = null;
            IEnumerable<AdvancedExtentInfo> filteredAdvancedExtents = null;
            // The filter applies only when at least one archiving source is given. Otherwise the
            // unfiltered lists are returned.
            if (query.ArchivingSources != null && query.ArchivingSources.Any())
            {
                // filteredSources and filteredExtents drop sources that fail
                // FilterArchivingRegistration. These Where clauses are lazy and are evaluated only
                // when the result is enumerated.
                filteredSources = sourcesList.Where(source => FilterArchivingRegistration(source, query.ArchivingSources));
                filteredExtents = sourcesExtent.Where(source => FilterArchivingRegistration(source.Source, query.ArchivingSources));
                // Unlike the two lines above, this keeps every extent and records the filter
                // outcome as a flag on each one.
                filteredAdvancedExtents = sourcesExtent.Select(source => new AdvancedExtentInfo(source, FilterArchivingRegistration(source.Source, query.ArchivingSources)));

                // The encoder pairs are filtered and materialized at once, because they are stored
                // in a settable property of the result.
                uniqueSourcesWithEncoder = uniqueSourcesWithEncoder.Where(source => FilterArchivingRegistration(source.Key, query.ArchivingSources)).ToList();
            }

            // The raw extentsList is always passed unfiltered. Each ?? falls back to the
            // unfiltered data, and the advanced extents are all flagged false when no archiving
            // filter was given.
            ReturnQueryResult(query, new GetSourcesQueryResult(query, extentsList, filteredSources ?? sourcesList, filteredExtents ?? sourcesExtent, filteredAdvancedExtents ?? sourcesExtent.Select(x => new AdvancedExtentInfo(x, false))) { SourcesWithEncoder = uniqueSourcesWithEncoder});
        }
#endif
    }
}
