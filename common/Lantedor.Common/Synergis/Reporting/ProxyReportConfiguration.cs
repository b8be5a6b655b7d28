// Written from its callers: the configurations of 040's reports that query the Directory through the proxy.
namespace Lantedor.Synergis.Reporting
{
    /// <summary>The configuration of a report that queries the Directory.</summary>
    public class ProxyReportConfiguration : DefaultReportConfiguration
    {
    }
}
