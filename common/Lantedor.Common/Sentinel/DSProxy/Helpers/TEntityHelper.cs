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

        /// <summary>
        /// The name a new entity of the type is given (039's unit page names the next door it adds so): the type's
        /// translated name, or its name as text when it has none.
        /// </summary>
        public static string GetEntityDefaultName(EntityType entityType)
        {
            EnumerationAttribute attribute = entityType.GetEnumerationAttribute();
            return attribute != null ? Lantedor.Sentinel.Resources.TLanguage.GetString(attribute.ResourceId) : Lantedor.Sentinel.Resources.TLanguage.GetString(entityType.ToString());
        }
    }
}
