/*
 * Configures the event picker of the unit activity report filter to list events for HID units
 * while leaving out idle, command status changed and hello events.
 */
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    internal sealed class UnitActivityReportConfig : EventFilterConfig
    {
        public override IList<EntityType> EntityTypes
        {
            get
            {
                return new List<EntityType> { EntityType.HIDUnit };
            }
        }

        public override IList<EventTypeData> Exclusions
        {
            get
            {

                // Each read builds a new exclusion list.
                return new List<EventTypeData> {
                    new EventTypeData(EventType.IdleEvent),
                    new EventTypeData(EventType.CommandStatusChanged),
                    new EventTypeData(EventType.Hello) };
            }
        }
    }
}
