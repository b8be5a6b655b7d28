/*
 * Wraps one event as an AddEvent query and copies the event's source onto the query, so any
 * SqlQueryResult built from it carries that source.
 */
using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Adds an event to the database
    /// </summary>
    public class AddEventQuery : SqlQuery<Event>
    {
        public AddEventQuery(Event ev)
        {
            Guard.ArgumentNotNull(ev, "event");
            QueryType = SqlQueryType.AddEvent;
            ArchiverData = ev;
            Source = ev.Source;
        }

        public Event Event
        {
            get { return ArchiverData; }
        }
    }
}
