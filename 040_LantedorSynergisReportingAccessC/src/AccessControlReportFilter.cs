/*
 * Provides an abstract, XML-root-marked base for access control report filters, derived from
 * ProxyReportFilter.
 */
using System.Xml.Serialization;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    [XmlRoot]
    public abstract class AccessControlReportFilter : ProxyReportFilter
    {
        protected AccessControlReportFilter()
        {
        }
    }
}
