// Written from its callers: 040's event-history reports (cardholder, credential, unit, asset, credential request).
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>A report of the events of access-control entities over a time range.</summary>
    public abstract class ActivityReportBase : AccessControlReport
    {
    }
}
