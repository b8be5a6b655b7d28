/*
 * Cardholder management filter that reuses the status report filter but binds three of its
 * criteria to different filter controls and excludes them from XML serialization. The Status
 * filter offers only the Enabled, Trace and Disabled states. The constructor clears the cardholder
 * group criteria after the base constructor has run.
 */
namespace Lantedor.Synergis.Reporting.AccessControl
{
    using System.Xml.Serialization;

    using Lantedor.Platform.Windows.Controls.Filters;
    using Lantedor.Synergis.Common.Config;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.Reporting;
    using Lantedor.Synergis.Reporting.Filters;
    using Lantedor.Synergis.Common.Config.Enumerations;

    [XmlRoot]
    public class CardholderManagerReportFilter : CardholderStatusReportFilter
    {
        /// <summary>
        /// Gets or sets the status filters.
        /// </summary>
        /// <value>The status.</value>
        [XmlIgnore]
        [ReportFilter(478, false, typeof(EnumerationFilter), 4, typeof(AccessStatus), new[] { AccessStatus.Enabled, AccessStatus.Trace, AccessStatus.Disabled })]
        public override EnumCriteria<AccessStatus> Status
        {
            // These overrides only carry this filter's attributes; the values stay in the base
            // properties.
            get { return base.Status; }
            set { base.Status = value; }
        }

        /// <summary>
        /// Gets or sets the cardholder group filters.
        /// </summary>
        /// <value>The cardholder groups.</value>
        [XmlIgnore]
        [ReportFilter(145, false, typeof(EntityFilter), 11, global::Lantedor.Synergis.Common.Enumerations.EntityType.CardholderGroup)]
        public override EntityCriteria CardholderGroups
        {
            get { return base.CardholderGroups; }
            set { base.CardholderGroups = value; }
        }

        /// <summary>
        /// Gets or sets the custom field filters.
        /// </summary>
        /// <value>The custom fields.</value>
        [XmlIgnore]
        [ReportFilter(1823, false, typeof(CustomFieldFilter), 15, global::Lantedor.Synergis.Common.Enumerations.EntityType.Cardholder)]
        public override CustomFieldCriteria CustomFields
        {
            get { return base.CustomFields; }
            set { base.CustomFields = value; }
        }

        public CardholderManagerReportFilter()
        {
            // This runs after the base constructor, so whatever cardholder group criteria the base
            // assigned is replaced with null.
            this.CardholderGroups = null;
        }
    }
}
