using System.Collections.Generic;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

// Written from its callers in 039 (the I/O zone page lists the events a zone reports, to pick its custom events from;
// the unit page names a new door): the events of an entity type are those the platform's catalogue registers
// (EntityEventsProvider).
namespace Lantedor.Sentinel.DSProxy.Helpers
{
    public static class TEntityHelper
    {
        /// <summary>Adds to the list the events the entity type reports.</summary>
        public static void GetEntityTypeEvents(EntityType entityType, ref List<EventTypeData> events)
        {
            if (events == null)
                events = new List<EventTypeData>();
            events.AddRange(EntityEventsProvider.GetEntityReportedEvents(null, entityType));
        }

        /// <summary>The name a new entity of the type is shown with before the user names it (039's door popup): the type's name.</summary>
        public static string GetEntityDefaultName(EntityType entityType)
        {
            return Lantedor.Sentinel.Resources.TLanguage.GetString(Lantedor.Sentinel.Common.Config.Define.GlobalTypes.GetEntityDefinition(entityType).NameResourceID);
        }
    }
}
