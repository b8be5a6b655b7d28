/*
 * Builds a DeleteEvent query either from a full event or from a source and timestamp.
 */
using System;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Deletes an event from the database
    /// </summary>
    public class DeleteEventQuery : SqlQuery<Event>
    {
        public DeleteEventQuery(Event ev)
        {
            Guard.ArgumentNotNull(ev, "event");
            QueryType = SqlQueryType.DeleteEvent;
            ArchiverData = ev;
            Source = ev.Source;
        }

        public DeleteEventQuery(UniqueSource source, DateTime timestamp)
        {
            Guard.ArgumentNotNull(source, "source");
            Guard.ArgumentNotNull(timestamp, "timestamp");
            QueryType = SqlQueryType.DeleteEvent;
            // In this form Event returns null, and the source and Timestamp are the only
            // identifying data.
            ArchiverData = null;
            Source = source;
            Timestamp = timestamp;
        }

        public Event Event
        {
            get { return ArchiverData; }
        }

        /// <summary>
        /// Left at default(DateTime) when the query is built from an Event.
        /// </summary>
        public DateTime Timestamp { get; private set; }
    }
}
