using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Repository;

namespace Lantedor.ParkingManagement.Database.Domain.Repository
{
    /// <summary>
    /// Event queries beyond the generic operations; results are sequences of rows, not sessions.
    /// </summary>
    public interface IEventRepository : IRepository<Event>
    {
        /// <summary>
        /// Get the events for a given query.
        /// </summary>
        /// <param name="query">The filters to query on.</param>
        /// <returns>The events according to the filter.</returns>
        Task<IEnumerable<Event>> GetAsync(ParkingReportQuery query);

        /// <summary>
        /// Get aggregated reads time range for a given query.
        /// </summary>
        /// <param name="query">The filters to query on.</param>
        /// <returns>Min and Max read timestamp for a query.</returns>
        Task<ReadsTimeRange> GetReadsTimeRange(ParkingReportQuery query);

        /// <summary>
        /// Gets all events for a given session.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <returns>All events of that session.</returns>
        Task<IEnumerable<Event>> GetBySessionAsync(Guid sessionId);

        /// <summary>
        /// Gets all events for given sessions.
        /// </summary>
        /// <param name="sessionIds">The session ids.</param>
        /// <returns>All events of those sessions.</returns>
        Task<IEnumerable<Event>> GetBySessionAsync(IEnumerable<Guid> sessionIds);

        /// <summary>
        /// Gets all events for a given parking zone.
        /// </summary>
        /// <param name="zoneId">The parking zone id.</param>
        /// <returns>All events of that parking zone.</returns>
        Task<IEnumerable<Event>> GetByZoneAsync(Guid zoneId);
    }
}
