/*
 * Holds, per source, a time range for removing expired events. The map is neither null-checked nor
 * copied.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Removes expired events from the database
    /// </summary>
    public class DeleteExpiredEventsQuery : SqlQuery
    {
        public Dictionary<UniqueSource, DateTimeRange> TimeMap { get; set; }

        public DeleteExpiredEventsQuery(Dictionary<UniqueSource, DateTimeRange> timeMap)
        {
            QueryType = SqlQueryType.DeleteExpiredEvents;
            TimeMap = timeMap;
        }
    }
}
