// Written from its callers: the filters of 040's cardholder and credential status reports.
using System.Xml.Serialization;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The filter of a status report: which access statuses to list.</summary>
    [XmlRoot]
    public abstract class AccessStatusReportFilterBase : AccessControlReportFilter
    {
        /// <summary>The access statuses to list; null lists all.</summary>
        [XmlElement(IsNullable = true)]
        public virtual EnumCriteria<AccessStatus> Status { get; set; }
    }
}
