/*
 * Runs parking report queries through a database service and fills in licence plate read details,
 * including thumbnail images, from a read repository. QueryAsync picks one of two paths. A
 * plate-filtered query first gets a read time range and the matching read ids, stores those ids on
 * the query, and then runs it in pieces through a splitter and a batcher. Any other query runs in
 * one call. The returned data set is then completed in place by one of two reconciliation methods,
 * depending on the query type, and elapsed time is logged whatever the outcome.
 */
namespace Lantedor.ParkingManagement.Query
{
    using System;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading.Tasks;

    using Lantedor.Diagnostics.Logging;
    using Lantedor.LicensePlateManagement.Core.Diagnostics;
    using Lantedor.LicensePlateManagement.DataSet;
    using Lantedor.LicensePlateManagement.DataSet.ReportQuery;
    using Lantedor.LicensePlateManagement.ExternalSystem.Ccr;
    using Lantedor.ParkingManagement.Extensions;
    using Lantedor.ParkingManagement.Services;
    using Lantedor.Sentinel.Common.DataSet;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;

    /// <summary>
    /// Runs parking modules queries and reconciles missing images
    /// </summary>
    public class ParkingQueryBuilder : IParkingQueryBuilder
    {
        /// <summary>
        /// Cap handed to GetReadsByIdsAsync when fetching reads. If images were requested and more
        /// reads than this come back, the result is flagged TooMuchData but still carries the
        /// reconciled data set.
        /// </summary>
        private const int MaxResultsWithImages = 1000;

        private readonly IInstanceLogger m_logger;

        private readonly IReadRepository m_readRepository;

        private readonly IDatabaseService m_databaseService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingQueryBuilder" /> class.
        /// </summary>
        public ParkingQueryBuilder(IDatabaseService databaseService, IReadRepository readRepository)
        {
            // Both dependencies are checked before any field is assigned, so a null argument fails
            // at construction rather than on the first query.
            Guard.ArgumentNotNull(readRepository, nameof(readRepository));
            Guard.ArgumentNotNull(databaseService, nameof(databaseService));

            m_readRepository = readRepository;
            m_databaseService = databaseService;
            m_logger = LoggerFactory.Build(this);
        }

        /// <summary>
        /// Adapts the specified parking query and returns the result
        /// </summary>
        /// <param name="query">the parking query.</param>
        /// <returns>The query result</returns>
        public async Task<QueryResultWrapper> QueryAsync(IParkingZoneReportQuery query)
        {
            // The query is checked up front because the catch and finally blocks read its type and
            // id for logging.
            Guard.ArgumentNotNull(query, nameof(query));

            // The stopwatch is created outside the try so the finally block can always stop it and
            // log the time.
            var stopWatch = new Stopwatch();
            try
            {
                stopWatch.Start();
                // The as-cast yields null for queries that do not implement the plate filter
                // interface, and those queries take the single-call path.
                var plateFilterQuery = query as IParkingReportPlateFilterQuery;

                AutoVuDataSet result;

                // Both conditions must hold: a query that supports plate filtering but has no
                // filter set runs as a plain query.
                if (plateFilterQuery != null && plateFilterQuery.IsPlateFilterSet)
                {
                    m_logger.Debug?.Trace(
                        $"Plate filtering - Retrieving read time range ({query.ReportQueryType} - {query.UniqueId})");
                    // The read time range is fetched first and passed with the plates to the
                    // repository to bound the read id search.
                    var timeRange = await m_databaseService.GetReadsTimeRangeAsync(plateFilterQuery);

                    m_logger.Debug?.Trace($"Plate filtering - Obtaining read ids for {string.Join(", ", plateFilterQuery.Plates)} "
                          + $"- Partial match {plateFilterQuery.PartialMatchPlates} ({query.ReportQueryType} - {query.UniqueId})");
                    // ReadIds is written onto the caller's query object itself, and
                    // SplitAndQueryAsync depends on it being populated.
                    plateFilterQuery.ReadIds = await
                          m_readRepository.GetReadIdsForPlateFilteringAsync(
                              plateFilterQuery.Plates,
                              plateFilterQuery.PartialMatchPlates, timeRange);

                    m_logger.Debug?.Trace($"Plate filtering - Obtained {plateFilterQuery.ReadIds.Count} read ids - {query.ReportQueryType} ({query.UniqueId})");

                    result = await SplitAndQueryAsync(plateFilterQuery);
                }
                else
                {
                    m_logger.Debug?.Trace(
                        $"Running query {query.ReportQueryType} (id {query.UniqueId}) against parking module");
                    // If the service returns anything other than an AutoVuDataSet, the as-cast
                    // gives null and the error branch below is taken.
                    result = await m_databaseService.ProcessQueryAsync(query) as AutoVuDataSet;
                }

                // A null from either path ends the query here with a ServerError and no data set,
                // before any reconciliation.
                if (result == null)
                {
                    m_logger.Error?.Trace($"Problem occured while retrieving {query.ReportQueryType} results from parking management module");

                    return new QueryResultWrapper
                    {
                        ReportError = Sentinel.Common.Config.Enumerations.ReportError.ServerError,
                        ErrorDetailId = 13588,
                        ErrorSeverity = Sentinel.Common.Config.Enumerations.Severity.Error
                    };
                }

                m_logger.Debug?.Trace($"Reconciling missing read information for query {query.ReportQueryType} (id {query.UniqueId})");

                // Only the three parking types below get read reconciliation; the type decides
                // which table's rows are completed.
                switch (query.ReportQueryType)
                {
                    // Sessions and occupancy queries share one handler because both are reconciled
                    // through the ParkingSessions table.
                    case Synergis.Common.Enumerations.ReportQueryType.ParkingSessionsReportQuery:
                    case Synergis.Common.Enumerations.ReportQueryType.ParkingOccupancyReportQuery:
                        return await ReconcileReadsForSessionAsync(result, query.RetrieveImagesOptions);
                    case Synergis.Common.Enumerations.ReportQueryType.ParkingEventsReportQuery:
                        return await ReconcileReadsForEventsAsync(result, query.RetrieveImagesOptions);
                    default:
                        // Other query types return the data set exactly as the service produced
                        // it.
                        return new QueryResultWrapper { DataSet = result, ReportError = Sentinel.Common.Config.Enumerations.ReportError.Success };
                }
            }
            catch (Exception exc)
            {
                // The exception is logged and rethrown with its stack intact, and the finally
                // block still records the timing.
                m_logger.Error?.Trace(exc, $"Exception in parking query adapter for {query.ReportQueryType} (id {query.UniqueId})");
                throw;
            }
            finally
            {
                // Placed in finally so the time is logged on success, on the error return and on
                // an exception.
                stopWatch.Stop();

                m_logger.Performance?.Trace($"Query {query.ReportQueryType} (id {query.UniqueId}) took {stopWatch.Elapsed.TotalSeconds:F}s");
            }
        }

        /// <summary>
        /// Reconciles read information for Parking Zone events
        /// </summary>
        private async Task<QueryResultWrapper> ReconcileReadsForEventsAsync(AutoVuDataSet dataSet, RetrieveImagesOptions imageOptions)
        {
            //build lookup of what needs updating
            var activitiesLookup = dataSet.ParkingZoneActivities
                .Where(r => !r.IsInternalReadIdNull())
                .ToLookup(r => r.InternalReadId);

            // The count is of distinct internal read ids, not activity rows; for example, three
            // activities sharing one read id count as one, and that read is fetched once.
            m_logger.Debug?.Trace($"Retrieving events read information for {activitiesLookup.Count} reads.");

            //retrieve reads
            var reads = await m_readRepository.GetReadsByIdsAsync(activitiesLookup.Select(l => l.Key), imageOptions, MaxResultsWithImages);

            // A null from the repository means the reads could not be retrieved. The data set goes
            // back untouched with a ReconciliationFailed warning, so the caller still gets the
            // query rows.
            if (reads == null)
            {
                return new QueryResultWrapper
                {
                    DataSet = dataSet,
                    ReportError = Sentinel.Common.Config.Enumerations.ReportError.ReconciliationFailed,
                    ErrorDetailId = 13587,
                    ErrorSeverity = Sentinel.Common.Config.Enumerations.Severity.Warning
                };
            }

            //update activities
            foreach (var read in reads)
            {
                // Reads with no matching activity are skipped. One read can update several
                // activities that share its internal id.
                if (activitiesLookup.Contains(read.InternalId()))
                {
                    foreach (var activity in activitiesLookup[read.InternalId()])
                    {
                        activity.ReadId = read.ReadId;
                        // The null checks are needed because reading a null column through a typed
                        // DataSet property throws; a missing thumbnail becomes null on the
                        // activity instead.
                        activity.ContextImage = read.IsContextThumbnailImageNull() ? null : read.ContextThumbnailImage;
                        activity.PlateImage = read.IsLprThumbnailImageNull() ? null : read.LprThumbnailImage;
                        activity.PlateRead = read.Plate;
                        activity.LprPlateState = read.PlateState;
                        activity.ReadTimestamp = read.TimestampUtc;
                        activity.ReadSourceId = read.LprCameraDeviceId;
                        activity.IsProtected = read.IsProtected;
                    }
                }
            }

            // Marks all the edits above as accepted so the returned data set carries no pending
            // row changes.
            dataSet.AcceptChanges();

            // Example: with images requested and 1200 reads returned, the cap of 1000 is exceeded
            // and TooMuchData is reported. With RetrieveImagesOptions.None, Success is reported
            // regardless of the count.
            return new QueryResultWrapper
            {
                DataSet = dataSet,
                ReportError = imageOptions != RetrieveImagesOptions.None && reads.Count > MaxResultsWithImages
                    ? Sentinel.Common.Config.Enumerations.ReportError.TooMuchData
                    : Sentinel.Common.Config.Enumerations.ReportError.Success
            };
        }

        /// <summary>
        /// Reconciles Entry and Exit images for Parking Sessions
        /// </summary>
        private async Task<QueryResultWrapper> ReconcileReadsForSessionAsync(AutoVuDataSet dataSet, RetrieveImagesOptions imageOptions)
        {
            //build lookup of what needs updating
            var entryReadSessionsLookup = dataSet.ParkingSessions
                .Where(r => !r.IsEntryReadInternalIdNull())
                .ToLookup(r => r.EntryReadInternalId);

            // Entry and exit are looked up separately because a session references two reads, and
            // either of them may be null.
            var exitReadSessionsLookup = dataSet.ParkingSessions
                .Where(r => !r.IsExitReadInternalIdNull())
                .ToLookup(r => r.ExitReadInternalId);

            // Union removes duplicates, so a read that is the exit of one session and the entry of
            // another is requested only once.
            var readIds = entryReadSessionsLookup
                .Select(s => s.Key)
                .Union(exitReadSessionsLookup.Select(s => s.Key))
                .ToList();

            m_logger.Debug?.Trace($"Retrieving session read information for {readIds.Count} reads.");

            //retrieve reads
            var reads = await m_readRepository.GetReadsByIdsAsync(readIds, imageOptions, MaxResultsWithImages);

            // On retrieval failure the unmodified sessions are returned with ReconciliationFailed
            // rather than an exception.
            if (reads == null)
            {
                return new QueryResultWrapper
                {
                    DataSet = dataSet,
                    ReportError = Sentinel.Common.Config.Enumerations.ReportError.ReconciliationFailed,
                    ErrorDetailId = 13587
                };
            }

            //update sessions
            foreach (var read in reads)
            {
                // The entry and exit checks are independent, not else-if, since the same read can
                // serve as an entry for some sessions and an exit for others.
                if (entryReadSessionsLookup.Contains(read.InternalId()))
                {
                    foreach (var session in entryReadSessionsLookup[read.InternalId()])
                    {
                        session.EntryReadId = read.ReadId;
                        session.EntryContextImage = read.IsContextThumbnailImageNull() ? null : read.ContextThumbnailImage;
                        session.EntryLprImage = read.IsLprThumbnailImageNull() ? null : read.LprThumbnailImage;
                        session.EntryPlateNumber = read.Plate;
                        session.EntryPlateState = read.PlateState;
                        session.EntryReadTimestamp = read.TimestampUtc;
                        session.EntryReadSourceId = read.LprCameraDeviceId;
                        session.EntryReadIsProtected = read.IsProtected;
                    }
                }

                if (exitReadSessionsLookup.Contains(read.InternalId()))
                {
                    foreach (var session in exitReadSessionsLookup[read.InternalId()])
                    {
                        session.ExitReadId = read.ReadId;
                        session.ExitContextImage = read.IsContextThumbnailImageNull() ? null : read.ContextThumbnailImage;
                        session.ExitLprImage = read.IsLprThumbnailImageNull() ? null : read.LprThumbnailImage;
                        session.ExitPlateNumber = read.Plate;
                        session.ExitPlateState = read.PlateState;
                        session.ExitReadTimestamp = read.TimestampUtc;
                        session.ExitReadSourceId = read.LprCameraDeviceId;
                        session.ExitReadIsProtected = read.IsProtected;
                    }
                }
            }

            // Accepts the entry and exit edits so the data set is returned with no pending
            // changes.
            dataSet.AcceptChanges();

            // Same rule as for events: TooMuchData only when images were requested and more reads
            // than the cap were returned.
            return new QueryResultWrapper
            {
                DataSet = dataSet,
                ReportError = imageOptions != RetrieveImagesOptions.None && reads.Count > MaxResultsWithImages
                    ? Sentinel.Common.Config.Enumerations.ReportError.TooMuchData
                    : Sentinel.Common.Config.Enumerations.ReportError.Success
            };
        }

        /// <summary>
        /// Splits query and merges results
        /// </summary>
        private async Task<AutoVuDataSet> SplitAndQueryAsync(IParkingReportPlateFilterQuery query)
        {
            // The splitter hands out partial queries built from the original plate filter query
            // and its read ids.
            var splitter = new ParkingQuerySplitter(query);
            // The batcher accumulates partial results for this query type, bounded by the query's
            // MaxResultsCount.
            var batcher = new ParkingQueryBatcher(query.ReportQueryType, query.MaxResultsCount);

            IParkingReportPlateFilterQuery splitQuery;
            // Before each piece, the batcher's running result count is passed to the splitter. The
            // loop ends when the splitter returns null.
            while ((splitQuery = splitter.GetNextPartialQuery(batcher.ResultsCount)) != null)
            {
                m_logger.Debug?.Trace($"Running query {query.ReportQueryType} ({query.UniqueId}) with {splitQuery.ReadIds.Count} read ids against parking module");

                // A failed cast or a null result from the service is passed to MergePartialResult
                // as is.
                var result = await m_databaseService.ProcessQueryAsync(splitQuery) as AutoVuDataSet;

                batcher.MergePartialResult(result);
            }

            // The merged set becomes the result of QueryAsync, where a null is treated as a server
            // error.
            return batcher.GetResultSet();
        }
    }
}
