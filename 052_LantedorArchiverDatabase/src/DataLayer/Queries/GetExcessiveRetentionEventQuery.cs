/*
 * Requests events kept beyond retention using a per-source time map. While disconnected, it yields
 * a result flagged as disconnected with no events.
 */
using System;
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the events kept beyond their retention period
    /// </summary>
    public class GetExcessiveRetentionEventQuery : SqlQuery
    {
        public Dictionary<UniqueSource, DateTime> TimeMap { get; set; }

        public GetExcessiveRetentionEventQuery(Dictionary<UniqueSource, DateTime> timeMap)
        {
            // A null map is rejected at construction, so TimeMap is non-null unless reassigned
            // through its public setter.
            if (timeMap == null)
            {
                throw new ArgumentException("Source is invalid", "source");
            }
            QueryType = SqlQueryType.GetExcessiveRetentionEvent;
            TimeMap = timeMap;
        }

        internal override SqlQueryResult GetResultIfDisconnected()
        {
            // FoundEvents is null here, so receivers test WasDisconnected before reading it.
            return new GetExcessiveRetentionEventQueryResult(this, null, true);
        }
    }

    public class GetExcessiveRetentionEventQueryResult : SqlQueryResult
    {
        public Dictionary<UniqueSource, Event> FoundEvents { get; private set; }

        public bool WasDisconnected { get; private set; }

        public GetExcessiveRetentionEventQueryResult(GetExcessiveRetentionEventQuery query, Dictionary<UniqueSource, Event> foundEvents, bool wasDisconnected)
            : base(query)
        {
            WasDisconnected = wasDisconnected;
            FoundEvents = foundEvents;
        }
    }
}
