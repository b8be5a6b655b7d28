// Written from its callers: the results of 040's door, elevator and area activity reports.
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>The result of an access point group activity report.</summary>
    public abstract class AccessPointGroupActivityReportResult : ActivityReportResultBase
    {
    }
}
