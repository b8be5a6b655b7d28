using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Config;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Proxy;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Common.Interfaces;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Reporting;
using Lantedor.Synergis.Common;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    #region DoorActivityReportConfig
    /// <summary>
    /// Limits the event picker to door events, minus the excluded types below.
    /// </summary>
    sealed class DoorActivityReportConfig : EventFilterConfig
    {
        #region Properties
        /// <summary>
        /// Gets a list of the event types for which the associated entities have to match.
        /// (For example, return Door for the door report)
        /// </summary>
        public override IList<EntityType> EntityTypes
        {
            // A new list is returned on each get, so callers can change it without affecting later
            // reads.
            get { return new List<EntityType>() { EntityType.Door }; }
        }

        /// <summary>
        /// Gets a list of the event types that are excluded from this filter
        /// </summary>
        public override IList<EventTypeData> Exclusions
        {
            get
            {
                // Offline-mode access events and unknown events cannot be picked in the door
                // report event filter.
                return new List<EventTypeData>() 
                { 
                    new EventTypeData(EventType.AccessDeniedOfflineMode),
                    new EventTypeData(EventType.AccessGrantedToMulticredentialInOfflineMode),
                    new EventTypeData(EventType.UnknownEvent)
                };
            }
        }

        #endregion
    }
    #endregion
}
