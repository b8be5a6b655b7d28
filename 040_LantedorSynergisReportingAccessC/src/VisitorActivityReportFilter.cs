using System.Collections.Generic;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.AccessControl.Filters;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Filter for the <see cref="VisitorActivityReport"/>.
    /// </summary>
    [XmlRoot]
    public class VisitorActivityReportFilter : AccessControlReportFilter
    {
        /// <summary>
        /// Instantiates a new report filter.
        /// </summary>
        public VisitorActivityReportFilter()
        {
            // Both criteria exist from construction, so Execute can check them without also
            // guarding against a missing object.
            Visitor = new VisitorCriteria();
            AccessPointGroups = new EntityCriteria();
        }

        /// <summary>
        /// Gets or sets the visitor to use in this report.
        /// </summary>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter(1871, true, typeof(VisitorFilter), 1)]
        public VisitorCriteria Visitor { get; set; }

        /// <summary>
        /// Gets or sets the access point groups to filter out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(1869, false, typeof(EntityFilter), 2, typeof(AccessPointGroupsFilterConfig), EntityFilter.Flags.ValidateLicenses | EntityFilter.Flags.AllIfEmpty)]
        public EntityCriteria AccessPointGroups { get; set; }

        /// <summary>
        /// Gets or sets the events to filter out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(841, false, typeof(EventFilter), 3, true, typeof(VisitorActivityReportConfig))]
        public EventTypeCriteria Events { get; set; }

        /// <summary>
        /// Gets or sets the event time to filter out.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilter(914, false, typeof(DateTimeFilter))]
        public DateTimeCriteria EventTime { get; set; }

        /// <summary>
        /// A config for the filter.
        /// </summary>
        private sealed class VisitorActivityReportConfig : EventFilterConfig
        {
            /// <summary>
            /// Gets the collection of permissible event types for this report.
            /// </summary>
            public override IList<EntityType> EntityTypes => new List<EntityType>() { EntityType.Visitor };

            /// <summary>
            /// Gets a list of event type that should not appear in the filter. These event types are already in the filter
            /// under more specific selections and shouldn't be selected by the user here
            /// </summary>
            public override IList<EventTypeData> Exclusions => new List<EventTypeData>()
            {
                new EventTypeData(EventType.AccessDeniedBecauseExpiredTime),
                new EventTypeData(EventType.AccessDeniedBecauseNotActiveYet)
            };
        }

        /// <summary>
        /// A config for the create filter.
        /// </summary>
        private sealed class AccessPointGroupsFilterConfig : EntityFilterConfig
        {
            /// <summary>
            /// Gets the collection of permissible entity types in this industry.
            /// </summary>
            public override IEntityTypeCollection EntityTypes
            {
                get
                {
                    // Doors and elevators can be chosen next to access point groups; an empty byte
                    // array adds no subtype restriction.
                    var availableEntityTypes = new EntityTypeCollection { { EntityType.AccessPointGroup, new byte[0] } };
                    availableEntityTypes.Add(EntityType.Door, new byte[0]);
                    availableEntityTypes.Add(EntityType.Elevator, new byte[0]);
                    return availableEntityTypes;
                }
            }

            /// <summary>
            /// Gets whether this filter should be a checklist.
            /// </summary>
            public override bool IsCheckable => true;

            /// <summary>
            /// Gets whether we should filter out the access point groups that have their synchronization with the central server option enabled.
            /// </summary>
            public override bool AllowSynchronizedEntities => false;
        }
    }
}
