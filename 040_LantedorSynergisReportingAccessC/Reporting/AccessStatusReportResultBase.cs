// Written from its callers: the results of 040's cardholder and credential status reports.
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The result of a status report.</summary>
    public abstract class AccessStatusReportResultBase : AccessControlReportResult
    {
    }
}
