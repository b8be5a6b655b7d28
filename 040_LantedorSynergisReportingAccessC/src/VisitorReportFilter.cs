using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Sentinel.Common.DataSet.EntityQuery;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Common.Interfaces.Services.Persistences;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Reporting;
using Lantedor.Synergis.Reporting.Filters;
using System;
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Class for visitor report filter.
    /// </summary>
    [XmlRoot]
    public class VisitorReportFilter : AccessControlReportFilter
    {
        /// <summary>
        /// Gets or sets filter on the visitor first name.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(1044, false, typeof(StringFilter))]
        public StringCriteria FirstName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets filter on the visitor last name.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(1045, false, typeof(StringFilter))]
        public StringCriteria LastName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets filter on the visitor arrival time.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(1731, false, typeof(DateTimeFilter))]
        public DateTimeCriteria ArrivalTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets filter on the visitor departure time.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(828, false, typeof(DateTimeFilter))]
        public DateTimeCriteria DepartureTime
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets filter on the visitor state.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(478, false, typeof(EnumerationFilter), typeof(VisitorState), new VisitorState[] { VisitorState.Checkin, VisitorState.Checkout })]
        public virtual EnumCriteria<VisitorState> State
        {
            // Only Checkin and Checkout are offered; the report maps both together to no
            // restriction.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets filter on the visitor's escort.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(1164, false, typeof(EntityFilter), EntityType.Cardholder, EntityType.CardholderGroup, WarningMode.NoWarning)]
        public EntityCriteria Escorts
        {
            // Escorts can be picked from cardholders or cardholder groups.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets filter on the mandatory escort flag.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(10047, false, typeof(EnumerationFilter), typeof(AskYesNo), new AskYesNo[] { AskYesNo.No, AskYesNo.Yes })]
        public EnumCriteria<AskYesNo> MandatoryEscort
        {
            // Offers No and Yes; the report ignores the filter when both are chosen.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets filter on the visitor custom fields.
        /// </summary>
        [XmlElement(IsNullable = true)]
        [ReportFilterAttribute(1823, false, typeof(CustomFieldFilter), EntityType.Visitor)]
        public CustomFieldCriteria CustomFields
        {
            get;
            set;
        }

        /// <summary>
        /// Set the filter.
        /// </summary>
        /// <param name="value">Entity, group, guid, or type to use as filter.</param>
        /// <returns>Setting could be done.</returns>
        public override bool SetDefaultFilter(object value)
        {
            // Only a Guid value can preset the filter; any other value is ignored.
            if (value is Guid)
            {
                // The visitor's names become the name criteria; a visitor that is not found leaves
                // the filter unchanged.
                var visitor = Proxy.VisitorManager.GetVisitor((Guid)value);
                if (visitor != null)
                {
                    FirstName = new StringCriteria(visitor.FirstName);
                    LastName = new StringCriteria(visitor.LastName);
                }
            }
            // Returns true even when nothing was set.
            return true;
        }
    }
}
