// Written from its callers: the filters of 040's reports that query the Directory through the proxy.
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>The filter of a <see cref="ProxyReport"/>.</summary>
    [XmlRoot]
    public abstract class ProxyReportFilter : ReportFilterBase
    {
    }
}
