// Written from its caller in 039 (the unit swap reads the results of an event-to-action query).
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.DataSet.Event2ActionQuery
{
    /// <summary>The event-to-actions an <see cref="Event2ActionPageQuery"/> found.</summary>
    public class Event2ActionInfoCollection
    {
        public Event2ActionInfoCollection(IEnumerable<Event2ActionInfo> results)
        {
            Results = new List<Event2ActionInfo>(results);
        }

        public IList<Event2ActionInfo> Results { get; private set; }
    }
}
