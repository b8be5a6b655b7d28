/*
 * Update query for an event. It is built either from a source plus new notes and an event time, or
 * from an existing Event that becomes its ArchiverData. Both constructors set QueryType to
 * UpdateEvent and fill Source.
 */
using System;
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    public class UpdateEventQuery : SqlQuery<Event>
    {
        public string Notes { get; private set; }

        public DateTime EventTime { get; private set; }
        
        public Event Event
        {
            get { return ArchiverData; }
        }

        /// <summary>
        /// This form does not assign ArchiverData; the update is described only by Source, Notes
        /// and EventTime.
        /// </summary>
        public UpdateEventQuery(UniqueSource source, string notes, DateTime eventTime)
        {
            Guard.ArgumentNotNull(source, "source");
            Guard.ArgumentNotNull(eventTime, "eventTime");
            QueryType = SqlQueryType.UpdateEvent;
            Source = source;
            Notes = notes;
            EventTime = eventTime;
        }

        public UpdateEventQuery(Event eventToUpdate)
        {
            Guard.ArgumentNotNull(eventToUpdate, "eventToUpdate");
            QueryType = SqlQueryType.UpdateEvent;
            // Source is copied from the event below, so Event and Source agree at construction.
            ArchiverData = eventToUpdate;
            Source = eventToUpdate.Source;
        }
    }
}
