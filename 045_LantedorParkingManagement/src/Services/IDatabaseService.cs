using System;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Lantedor.Sentinel.Common.Interfaces.ReportQuery;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Models;
using Lantedor.Synergis.Routables.Events;
using Event = Lantedor.ParkingManagement.Database.Domain.Model.Event;

namespace Lantedor.ParkingManagement.Services
{
    /// <summary>
    /// External application database query handler.
    /// </summary>
    public interface IDatabaseService : IDisposable
    {
        /// <summary>
        /// Creates a new <see cref="Event"/> record into the DB from a <see cref="ParkingSessionEvent.SessionTriggerType"/>.
        /// </summary>
        /// <param name="parkingSessionEvent"> Parking session event.</param>
        Task<Event> CreateParkingSessionEventAsync(ParkingSessionEvent parkingSessionEvent);

        /// <summary>
        /// Stores a zone event, such as an inventory reset, that is not tied to a single session.
        /// </summary>
        Task<Event> CreateParkingZoneEventAsync(ParkingZoneEvent parkingZoneEvent);

        /// <summary>
        /// Records a rule change on a session that already exists; returns false when the update
        /// fails.
        /// </summary>
        Task<bool> UpdateParkingSessionAsync(Guid sessionId, Guid parkingZoneRuleId);

        /// <summary>
        /// Record a new occupancy, mostly useful to populate the occupancy report.
        /// </summary>
        /// <param name="occupancy">The occupancy to record.</param>
        Task<bool> CreateOccupancyAsync(Occupancy occupancy);

        /// <summary>
        /// Gets the min and max read time of all candidate reads for a given query.
        /// This function is used to restrict max and min read times representing all reads in the database matching the query,
        /// so that the user doesn't need to put effort to really know what time range is valid.
        /// </summary>
        /// <param name="query">The query being tested for candidate reads.</param>
        Task<DateTimeRange> GetReadsTimeRangeAsync(IReportQuery query);

        /// <summary>
        /// Runs a report query and returns its rows as a DataSet.
        /// </summary>
        Task<DataSet> ProcessQueryAsync(IReportQuery query);

        /// <summary>
        /// Returns the sessions that are still open, used to restore them after a restart.
        /// </summary>
        Task<IEnumerable<Session>> GetActiveSessionsAsync(Guid parkingZoneId);
    }
}
