// Written from its callers in 039 (the door credential reader adds the access events it follows to the connection's
// filter): the event types a connection's filter lets through.
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    public class TEventFilter : HashSet<EventType>
    {
    }
}
