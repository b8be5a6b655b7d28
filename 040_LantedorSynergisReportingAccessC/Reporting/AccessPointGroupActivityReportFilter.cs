// Written from its callers: the filters of 040's door, elevator and area activity reports.
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The filter of an access point group activity report.</summary>
    [XmlRoot]
    public abstract class AccessPointGroupActivityReportFilter : ActivityReportFilterBase
    {
    }
}
