using System.Windows.Controls;
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Filter for the Rule Members report
    /// </summary>
    [XmlRoot]
    public class RuleMembersReportFilter : AccessControlReportFilter
    {
        /// <summary>
        /// Collection of Rule filter
        /// </summary>
        [ReportFilter(95, true, typeof(EntityFilter), typeof(AccessRuleFilterConfig))]
        [XmlElement(IsNullable = false), DefaultFilter]

        public EntityCriteria Rules { get; set; }

        /// <summary>
        /// You can filter the results per cardholders state : granted, denied, etc.  
        /// Access point group are always on Good state.  
        /// </summary>
        [ReportFilter(478, false, typeof(EnumerationFilter), typeof(AccessStatus), new AccessStatus[] {
            AccessStatus.Granted,
            AccessStatus.Denied,
            AccessStatus.Unreferenced})]
        [XmlElement(IsNullable = true)]
        public virtual EnumCriteria<AccessStatus> State { get; set; }

        /// <summary>
        /// Expand cardholders
        /// </summary>
        [ReportFilter(3525, false, typeof(BooleanFilter))]
        [XmlElement(IsNullable = true)]
        public BooleanCriteria ExpandCardholders { get; set; }


        /// <summary>
        /// Include perimeter entities
        /// </summary>
        [ReportFilter(3552, false, typeof(BooleanFilter))]
        [XmlElement(IsNullable = true)]
        public BooleanCriteria IncludePerimeterEntities { get; set; }

        /// <summary>
        /// AccessRuleFilterConfig that returns the appropriate filter configuration
        /// for the RuleMembersReportFilter
        /// </summary>
        private sealed class AccessRuleFilterConfig : EntityFilterConfig
        {
            /// <summary>
            /// Only access rules can be picked in this filter; a new collection is built on each
            /// read.
            /// </summary>
            public override IEntityTypeCollection EntityTypes => new EntityTypeCollection
            {
                { EntityType.AccessRule, new byte[0] }
            };

            /// <summary>
            /// Rules are picked with check boxes, and extended selection lets several rules be
            /// chosen at once.
            /// </summary>
            public override bool IsCheckable => true;

            public override SelectionMode SelectionMode => SelectionMode.Extended;
        }

        /// <summary>
        /// Rules starts as an empty criteria rather than null, because the element is serialized
        /// with IsNullable false and is the default filter.
        /// </summary>
        public RuleMembersReportFilter()
        {
            Rules = new EntityCriteria();
        }
    }
}
