using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Reporting.Filters;
using Lantedor.Synergis.Windows.Data.Criterias;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Unit activity report filter
    /// </summary>
    [XmlRoot]
    public class UnitActivityReportFilter : ActivityReportFilterBase
    {
        /// <summary>
        /// Gets or sets the units entity criteria.
        /// </summary>
        /// <value>
        /// The units entity criteria.
        /// </value>
        [XmlElement(IsNullable = false)]
        [DefaultFilter]
        [ReportFilter((int)Data.FilterIndex.HidUnit
            , true
            , typeof(EntityFilter)
            , typeof(AccessControlUnitFilterConfig))
        ]
        public EntityCriteria Units { get; set; }

        /// <summary>
        /// Gets or sets the event criteria.
        /// </summary>
        /// <value>
        /// The event criteria.
        /// </value>

        [XmlIgnore]
        [ReportFilter((int)Data.FilterIndex.ActivityEvents
            , false
            , typeof(EventFilter)
            , true
            , typeof(UnitActivityReportConfig)) ]
        public override EventTypeCriteria Events
        {
            get { return base.Events; }
            set { base.Events = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitActivityReportFilter"/> class.
        /// </summary>
        public UnitActivityReportFilter()
        {
            // Units starts empty rather than null, so Execute always walks the criteria, and an
            // empty list adds no units.
            Units = new EntityCriteria();
        }
    }
}
