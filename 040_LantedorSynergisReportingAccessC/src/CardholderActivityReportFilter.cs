/*
 * Holds the user's choices for the cardholder activity report as properties that the report's
 * Execute reads. A null criteria means that section is not filtered, and when access point groups,
 * credentials and cardholders are all null the report queries everything. The ReportFilter
 * attributes bind each property to its filter control. The two nested config classes tell the
 * cardholder and event controls which entity types they list and which events they leave out. The
 * class serializes to XML, except for Events.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using System;
    using System.Xml.Serialization;

    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Reporting.Filters;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Reporting;

    /// <summary>
    /// Specialized report filter class for the access control report.
    /// </summary>
    [XmlRoot]
    public class CardholderActivityReportFilter : ActivityReportFilterBase
    {

        /// <summary>
        /// Gets or sets the access point group filters.
        /// </summary>
        /// <value>The access point groups.</value>
        [XmlElement(IsNullable = true)]
        [ReportFilter(1869, false, typeof(EntityFilter), (global::Lantedor.Synergis.Common.Enumerations.EntityType)20, (global::Lantedor.Synergis.Common.Enumerations.EntityType)21, (global::Lantedor.Synergis.Common.Enumerations.EntityType)22, (global::Lantedor.Platform.Windows.Controls.Filters.EntityFilter.Flags)5, WarningMode.None)]
        public EntityCriteria AccessPointGroups { get; set; }

        /// <summary>
        /// Gets or sets the credential filters.
        /// </summary>
        /// <value>The credentials.</value>
        [XmlElement(IsNullable = true)]
        [ReportFilter(142, false, typeof(EntityFilter), global::Lantedor.Synergis.Common.Enumerations.EntityType.Credential, WarningMode.None)]
        public EntityCriteria Credentials { get; set; }

        /// <summary>
        /// Gets or sets the cardholder filters.
        /// </summary>
        /// <value>The cardholders.</value>
        [XmlElement(IsNullable = true)]
        [DefaultFilter]
        [ReportFilter(146, false, typeof(EntityFilter), typeof(CardholderFilterConfig))]
        public EntityCriteria Cardholders { get; set; }

        /// <summary>
        /// Gets or sets the events conditions.
        /// </summary>
        /// <value>The events.</value>
        [XmlIgnore]
        [ReportFilter(841, false, typeof(EventFilter), true, typeof(CardholderActivityReportEventConfig))]
        public override EventTypeCriteria Events
        {
            // The Events override only attaches this report's attributes; the value itself stays
            // in the base property.
            get { return base.Events; }
            set { base.Events = value; }
        }

        /// <summary>
        /// Gets or sets the custom field filters.
        /// </summary>
        /// <value>The custom fields.</value>
        [XmlElement(IsNullable = true)]
        [ReportFilter(1823, false, typeof(CustomFieldFilter), global::Lantedor.Synergis.Common.Enumerations.EntityType.Cardholder)]
        public CustomFieldCriteria CustomFields { get; set; }

        /// <summary>
        /// Only Cardholders starts as an empty criteria, so a new filter has a cardholder section
        /// while the other sections are absent until set.
        /// </summary>
        public CardholderActivityReportFilter()
        {
            this.CustomFields = null;
            this.Cardholders = new EntityCriteria();
            this.Credentials = null;
            this.AccessPointGroups = null;
        }

        internal sealed class CardholderFilterConfig : EntityFilterConfig
        {
            /// <summary>
            /// A new collection is built on each access; it lets the cardholder filter pick both
            /// individual cardholders and cardholder groups.
            /// </summary>
            public override IEntityTypeCollection EntityTypes => new EntityTypeCollection
            {
                {global::Lantedor.Synergis.Common.Enumerations.EntityType.Cardholder, Array.Empty<byte>()},
                {global::Lantedor.Synergis.Common.Enumerations.EntityType.CardholderGroup, Array.Empty<byte>()}
            };

            public override bool IsCheckable => true;
        }

        internal sealed class CardholderActivityReportEventConfig : EventFilterConfig
        {
            /// <summary>
            /// Events are listed for the cardholder entity type only.
            /// </summary>
            public override System.Collections.Generic.IList<global::Lantedor.Synergis.Common.Enumerations.EntityType> EntityTypes => new System.Collections.Generic.List<global::Lantedor.Synergis.Common.Enumerations.EntityType>
            {
                Common.Enumerations.EntityType.Cardholder
            };

            /// <summary>
            /// These two event types are kept out of the event filter's choices; a new list is
            /// created on every read.
            /// </summary>
            public override System.Collections.Generic.IList<EventTypeData> Exclusions => new System.Collections.Generic.List<EventTypeData>
            {
                new EventTypeData(global::Lantedor.Synergis.Common.Enumerations.EventType.CredentialDetected),
                new EventTypeData(global::Lantedor.Synergis.Common.Enumerations.EventType.IncompleteRequest)
            };
        }

    }
}
