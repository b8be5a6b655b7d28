/*
 * Query of type UpdateBlockingInfo that holds a list of events and records the source of only the
 * first one.
 */
using System.Collections.Generic;
using Lantedor.Archiver.Database;
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    public class UpdateBlockingInfoQuery : SqlQuery
    {
        public List<Event> BlockingEvents { get; private set; }


        public UpdateBlockingInfoQuery(List<Event> events)
        {
            Guard.ArgumentNotNull(events, "events");
            QueryType = SqlQueryType.UpdateBlockingInfo;
            BlockingEvents = events;
            // An empty list leaves Source null. With events [a, b], Source is a.Source, and the
            // source of b is not looked at.
            Source = (events.Count > 0 ? events[0].Source : null);
        }
    }
}
