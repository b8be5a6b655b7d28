/*
 * Persists and reads parking data: occupancy records, session and zone events, session rule
 * updates, active sessions and report queries. Every method opens its own unit of work from the
 * connection factory and disposes it at the end, and writes call Commit only after the repository
 * call succeeds. Except for ProcessQueryAsync, the methods catch exceptions, log them and return a
 * fallback (false, null, an empty list or a default time range) instead of throwing. Report
 * queries are converted into repository queries, and repository results back into DataSets,
 * through the report query factory.
 */
namespace Lantedor.ParkingManagement.Services
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Threading.Tasks;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.LicensePlateManagement.Core.Diagnostics;
    using Lantedor.ParkingManagement.Database.Connection;
    using Lantedor.ParkingManagement.Database.Domain.Model;
    using Lantedor.ParkingManagement.Database.Domain.Repository;
    using Lantedor.ParkingManagement.Extensions;
    using Lantedor.ParkingManagement.Query;
    using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Routables.Events;
    using Occupancy = Lantedor.ParkingManagement.Database.Domain.Model.Occupancy;

    /// <inheritdoc cref="IDatabaseService"/>
    public class DatabaseService : IDatabaseService
    {
        private readonly IDatabaseConnectionFactory m_connectionFactory;
        private readonly ILogger m_logger;
        private readonly IParkingReportQueryFactory m_reportQueryFactory;

        /// <summary>
        /// Guards Dispose so the logger is disposed only once.
        /// </summary>
        private bool m_disposed = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="DatabaseService"/> class.
        /// </summary>
        /// <param name="queryFactory">The parking report query factory.</param>
        /// <param name="connectionFactory">The database connection factory.</param>
        public DatabaseService(IParkingReportQueryFactory queryFactory, IDatabaseConnectionFactory connectionFactory)
        {
            m_logger = LoggerFactory.Build(this);
            m_connectionFactory = connectionFactory;
            m_reportQueryFactory = queryFactory;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;

            m_logger.Dispose();
        }

        /// <inheritdoc />
        public async Task<bool> CreateOccupancyAsync(Occupancy occupancy)
        {
            bool success;
            try
            {
                // If AddAsync throws, Commit is never reached and the unit of work is disposed
                // uncommitted; the catch then turns the failure into false.
                using (var uow = await m_connectionFactory.GetUnitOfWorkAsync())
                {
                    await uow.GetSpecificRepository<Occupancy, IOccupancyRepository, OccupancyRepository>().AddAsync(occupancy);
                    uow.Commit();
                }
                success = true;
            }
            catch (Exception e)
            {
                m_logger.Error?.Trace(e, "Exception occurred during Occupancy creation");
                success = false;
            }

            return success;
        }

        /// <inheritdoc />
        public async Task<Database.Domain.Model.Event> CreateParkingSessionEventAsync(ParkingSessionEvent parkingSessionEvent)
        {
            // A null event yields null without touching the database, which is the same value
            // InsertEventAsync returns on failure, so callers cannot tell the two cases apart.
            if (parkingSessionEvent == null)
            {
                return null;
            }

            // The event is converted to the database model first; the insert, its commit and its
            // error handling live in InsertEventAsync.
            var parkingEvent = parkingSessionEvent.ToDbEvent();
            return await InsertEventAsync(parkingEvent);
        }

        /// <inheritdoc />
        public async Task<Database.Domain.Model.Event> CreateParkingZoneEventAsync(ParkingZoneEvent parkingZoneEvent)
        {
            if (parkingZoneEvent == null)
            {
                return null;
            }

            var parkingEvent = parkingZoneEvent.ToDbEvent();
            return await InsertEventAsync(parkingEvent);
        }

        /// <inheritdoc />
        public async Task<IEnumerable<Session>> GetActiveSessionsAsync(Guid parkingZoneId)
        {
            try
            {
                using (var uow = await m_connectionFactory.GetUnitOfWorkAsync())
                {
                    var repository = uow.GetSpecificRepository<Session, ISessionRepository, SessionRepository>();
                    // Active means matched by the repository at the current UTC instant,
                    // restricted to this single zone.
                    var query = new SessionQuery
                    {
                        SpecificTime = DateTime.UtcNow,
                        ZoneIds = new[] { parkingZoneId }
                    };

                    return await repository.GetAsync(query);
                }
            }
            catch (Exception e)
            {
                m_logger.Error?.Trace(e, "Exception occurred querying the active sessions");
                // On failure the caller gets an empty list, which looks the same as a zone with no
                // active sessions.
                return new List<Session>();
            }
        }

        /// <inheritdoc />
        public async Task<DateTimeRange> GetReadsTimeRangeAsync(IReportQuery query)
        {
            // Created up front so that, when the query fails, the default-constructed range is
            // still logged and returned instead of an exception.
            ReadsTimeRange timeRange = new ReadsTimeRange();

            try
            {
                using (var uow = await m_connectionFactory.GetUnitOfWorkAsync())
                {
                    ParkingReportQuery databaseQuery = m_reportQueryFactory.CreateDatabaseQuery<ParkingReportQuery>(query);
                    // The plate-filter flag is cleared on the converted query before it reaches
                    // the repository, whatever the incoming report query carried.
                    databaseQuery.IsPlateFilterSet = false;
                    timeRange = await uow.GetSpecificRepository<Database.Domain.Model.Event, IEventRepository, EventRepository>().GetReadsTimeRange(databaseQuery);
                }
            }
            catch (Exception e)
            {
                m_logger.Error?.Trace(e, $"Exception occurred while retrieving read time range for {query.ReportQueryType} id = {query.UniqueId}");
            }

            m_logger.Debug?.Trace($"Read time range obtained for {query.ReportQueryType} id = {query.UniqueId} was {timeRange.MinReadTimestampUtc} to {timeRange.MaxReadTimestampUtc}");

            // Built from the same values logged above, so a failed lookup returns a range made
            // from a fresh ReadsTimeRange.
            return new DateTimeRange(timeRange.MinReadTimestampUtc, timeRange.MaxReadTimestampUtc);
        }

        /// <inheritdoc />
        public async Task<DataSet> ProcessQueryAsync(IReportQuery query)
        {
            m_logger.Debug?.Trace($"Processing query {query.ReportQueryType} id = {query.UniqueId}");

            // Unlike the other methods there is no try/catch here, so connection, cast and
            // repository exceptions reach the caller.
            using (var uow = await m_connectionFactory.GetUnitOfWorkAsync())
            {
                // Fetched once and shared by the two session cases; the event and occupancy
                // repositories are fetched only inside their own case.
                var sessionRepo = uow.GetSpecificRepository<Session, ISessionRepository, SessionRepository>();
                switch (query.ReportQueryType)
                {
                    case ReportQueryType.ParkingSessions:
                        // The 'as' cast passes null to the factory when the query does not
                        // implement the session interface; the event and occupancy cases use the
                        // same pattern.
                        var databaseParkingSessionQuery = m_reportQueryFactory.CreateDatabaseQuery<SessionQuery>(query as LicensePlateManagement.DataSet.ReportQuery.IParkingZoneSessionsQuery);
                        var allSessions = await sessionRepo.GetAsync(databaseParkingSessionQuery);
                        return m_reportQueryFactory.CreateSessionQueryResult(allSessions);

                    case ReportQueryType.ParkingEvents:
                        var parkingEventQuery = m_reportQueryFactory.CreateDatabaseQuery<EventQuery>(query as LicensePlateManagement.DataSet.ReportQuery.IParkingZoneEventsQuery);
                        var allEvents = await uow.GetSpecificRepository<Database.Domain.Model.Event, IEventRepository, EventRepository>().GetAsync(parkingEventQuery);
                        return m_reportQueryFactory.CreateEventQueryResult(allEvents);

                    case ReportQueryType.ParkingOccupancy:
                        var parkingOccupancyQuery = m_reportQueryFactory.CreateDatabaseQuery<OccupancyQuery>(query as LicensePlateManagement.DataSet.ReportQuery.IParkingZoneOccupancyQuery);
                        var allOccupancies = await uow.GetSpecificRepository<Occupancy, IOccupancyRepository, OccupancyRepository>().GetAsync(parkingOccupancyQuery);
                        return m_reportQueryFactory.CreateOccupancyQueryResult(allOccupancies);

                    case ReportQueryType.ParkingSessionById:
                        // This is a direct cast, so a query that reports this type but is of
                        // another class throws InvalidCastException; the single session is wrapped
                        // in a one-item list so the session result builder can be reused.
                        var singleSessionQuery = (LicensePlateManagement.DataSet.ReportQuery.ParkingSessionByIdQuery)query;
                        var session = await sessionRepo.GetAsync(singleSessionQuery.SessionId);
                        return m_reportQueryFactory.CreateSessionQueryResult(new List<Session>{ session});
                }
            }

            // Reached only for query types the switch does not handle, which gives an empty result
            // rather than an error.
            return m_reportQueryFactory.CreateEmptyResult();
        }

        /// <inheritdoc />
        public async Task<bool> UpdateParkingSessionAsync(Guid sessionId, Guid parkingZoneRuleId)
        {
            bool isSuccessfully;

            try
            {
                using (var uow = await m_connectionFactory.GetUnitOfWorkAsync())
                {
                    // Passes the session and rule ids to the repository's rule update; the result
                    // is true only if this call and the commit complete without throwing.
                    await uow.GetSpecificRepository<Session, ISessionRepository, SessionRepository>()
                        .UpdateRuleAsync(sessionId, parkingZoneRuleId);

                    uow.Commit();
                }
                isSuccessfully = true;
            }
            catch (Exception e)
            {
                m_logger.Error?.Trace(e, $"Exception occurred during parking session update. " +
                                         $"Session ({sessionId}) has not been updated with parking zone rule ({parkingZoneRuleId})");
                isSuccessfully = false;
            }

            return isSuccessfully;
        }

        /// <summary>
        /// Shared by both event-creation methods: adds the event through the generic repository and
        /// commits, then returns the same instance passed in on success and null on any exception.
        /// </summary>
        private async Task<Database.Domain.Model.Event> InsertEventAsync(Database.Domain.Model.Event parkingZoneEvent)
        {
            try
            {
                using (var uow = await m_connectionFactory.GetUnitOfWorkAsync())
                {
                    await uow.GetGenericRepository<Database.Domain.Model.Event>().AddAsync(parkingZoneEvent);

                    uow.Commit();
                }

                return parkingZoneEvent;
            }
            catch (Exception e)
            {
                // The log names the session id, type and subtype because the event object itself
                // is not returned to the caller on failure.
                m_logger.Error?.Trace(e, $"Exception occurred during parking session event creation. SessionId: {parkingZoneEvent.SessionId} " +
                                           $"Type: {parkingZoneEvent.EventType} Subtype: {parkingZoneEvent.EventSubType}");
                return null;
            }
        }
    }
}
