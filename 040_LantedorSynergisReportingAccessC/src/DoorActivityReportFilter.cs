#region Using Directives

using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Common.Interfaces;
using Lantedor.Synergis.Common.Interfaces.Reporting;

#endregion Using Directives


namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Represents the filter of the Door Activity Report
    /// </summary>
    [XmlRoot]
    public class DoorActivityReportFilter : AccessPointGroupActivityReportFilter
    {
        /// <summary>
        /// Represents the events type(s).
        /// </summary>
        [XmlIgnore]
        [ReportFilter(841, false, typeof(EventFilter), true, typeof(DoorActivityReportConfig))]
        public override EventTypeCriteria Events
        {
            // Overridden only to attach the door event filter attributes; the value is still kept
            // by the base.
            get
            {
                return base.Events;
            }
            set
            {
                base.Events = value;
            }
        }

        /// <summary>
        /// Represents the door's criteria.
        /// </summary>
        [ReportFilter(143, true, typeof(EntityFilter), 1, typeof(DoorEntityFilterConfig))]
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        public EntityCriteria Doors
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the credential's criteria.
        /// </summary>
        [ReportFilter(142, false, typeof(EntityFilter), EntityType.Credential, WarningMode.WarnIfEmpty)]
        [XmlElement(IsNullable = true)]
        public EntityCriteria Credentials
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the cardholder's criteria.
        /// </summary>
        [ReportFilter(146, false, typeof(EntityFilter), EntityType.Visitor, EntityType.Cardholder, EntityType.CardholderGroup, WarningMode.WarnIfEmpty)]
        [XmlElement(IsNullable = true)]
        public EntityCriteria Cardholders
        {
            get;
            set;
        }

        /// <summary>
        /// Represents the custom field criteria.
        /// </summary>
        [ReportFilter(1823, false, typeof(CustomFieldFilter), EntityType.Door)]
        [XmlElement(IsNullable = true)]
        public CustomFieldCriteria CustomFields
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorActivityReportFilter" /> class.
        /// </summary>
        public DoorActivityReportFilter()
        {
            // Cardholder and credential criteria start null, which makes Execute skip them until
            // the user sets them.
            Cardholders = null;
            Credentials = null;
            // Doors start as an empty criteria object, not null, so the door filter is present by
            // default.
            Doors = new EntityCriteria();
        }

        /// <summary>
        /// Entity filter configuration that lets doors be picked directly or through their areas.
        /// </summary>
        private sealed class DoorEntityFilterConfig : EntityFilterConfig
        {
            /// <summary>
            /// Both areas and doors are offered, which is why door criteria may need expansion in
            /// Execute.
            /// </summary>
            public override IEntityTypeCollection EntityTypes
            {
                get
                {
                    return new EntityTypeCollection() { EntityType.Area, EntityType.Door };
                }
            }
        }
    }
}
