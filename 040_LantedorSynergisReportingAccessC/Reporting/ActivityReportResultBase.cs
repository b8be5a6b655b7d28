// Written from its callers: the results of 040's event-history reports.
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The result of an event-history report.</summary>
    public abstract class ActivityReportResultBase : AccessControlReportResult
    {
    }
}
