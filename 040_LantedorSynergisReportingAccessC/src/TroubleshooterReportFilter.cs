/*
 * Holds the troubleshooter report's single required filter, a TroubleshooterFilterData that is
 * XML-serialized as a non-nullable element and edited through the TroubleshooterFilter control.
 */
using System.Xml.Serialization;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Reporting.Filters;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Troubleshooter report filter
    /// </summary>
    [XmlRoot]
    public class TroubleshooterReportFilter : AccessControlReportFilter
    {
        /// <summary>
        /// Troubleshooter report filter
        /// </summary>
        [ReportFilter(4802, true, typeof(TroubleshooterFilter))]
        [XmlElement(IsNullable = false), DefaultFilter]
        public TroubleshooterFilterData Value { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public TroubleshooterReportFilter()
        {
            // Default data has empty guids and the current time, so Value is non-null unless it is
            // assigned null later.
            Value = new TroubleshooterFilterData();
        }
    }
}
