using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

// Written from its callers (040's activity reports ask for every event an entity type reports when the user picked
// none). The events each entity type reports are the platform's catalogue, which the checkout does not hold; they are
// registered here by whoever knows them, and an entity type nobody registered reports none.
namespace Lantedor.Sentinel.DSProxy.Helpers
{
    public static class EntityEventsProvider
    {
        private static readonly Dictionary<EntityType, List<EventType>> s_events = new Dictionary<EntityType, List<EventType>>();

        public static void Register(EntityType entityType, IEnumerable<EventType> eventTypes)
        {
            lock (s_events)
                s_events[entityType] = eventTypes.ToList();
        }

        public static IEnumerable<EventTypeData> GetEntityReportedEvents(IDatastoreProxy proxy, EntityType entityType)
        {
            lock (s_events)
            {
                List<EventType> events;
                return s_events.TryGetValue(entityType, out events) ? events.Select(e => new EventTypeData(e)).ToList() : new List<EventTypeData>();
            }
        }
    }
}
