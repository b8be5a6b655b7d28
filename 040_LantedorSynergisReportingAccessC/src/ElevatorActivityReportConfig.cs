using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Security.Privileges.Groups;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Implementation of an elevator activity report's configuration.
    /// </summary>
    internal sealed class ElevatorActivityReportConfig : EventFilterConfig
    {
        /// <summary>
        /// Gets the collection of entity types filterable by this report.
        /// </summary>
        public override IList<EntityType> EntityTypes => new List<EntityType> { EntityType.ElevatorGroup };

        /// <summary>
        /// Gets the collection of elements to exclude from events filter.
        /// </summary>
        public override IList<EventTypeData> Exclusions => new List<EventTypeData>
        {
            new EventTypeData(EventType.DownloadAccessPoint),
            new EventTypeData(EventType.DownloadArea),
            new EventTypeData(EventType.DownloadDoor),
            new EventTypeData(EventType.CardholderChange),
            new EventTypeData(EventType.HoldDownStateChanged, 17),
            new EventTypeData(EventType.HoldDownStateChanged, 16),
            new EventTypeData(EventType.HoldDownStateChanged, 18),
            new EventTypeData(EventType.HoldDownStateChanged, 15),
            new EventTypeData(EventType.HoldDownStateChanged, 20)
        };
    }
}
