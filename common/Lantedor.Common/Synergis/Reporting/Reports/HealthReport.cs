// Written from its caller in 039 (the system status page's unit provider asks for the health history report by its
// report id, ReportsProvider.GetReportGuid). The report itself (its query and fields) is not in the checkout, nor is
// its id: a new id, no name resource (0).
using Lantedor.Sentinel.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.Reports
{
    /// <summary>The health history report of entities, known here by its report id only.</summary>
    [Report("{3C0F6B52-7A41-4E8B-B1D9-5E2A9C7F0D18}", 0, Images.SmallImage.SystemMonitoring, Images.LargeImage.SystemMonitoring)]
    public class HealthReport
    {
    }
}
