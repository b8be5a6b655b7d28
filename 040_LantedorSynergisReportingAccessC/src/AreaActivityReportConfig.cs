/*
 * Limits the event filter of the area activity report to the event types of area (OrgEntry)
 * entities, returning a new list on each read.
 */
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    internal sealed class AreaActivityReportConfig : EventFilterConfig
    {
        public override IList<EntityType> EntityTypes => new List<EntityType>
        {
            // area events = area entity type
            EntityType.OrgEntry
        };
    }
}
