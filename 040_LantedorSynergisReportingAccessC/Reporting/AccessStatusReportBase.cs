// Written from its callers: 040's cardholder and credential status reports (and the management reports on them).
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>A report listing cardholders or credentials with their access status.</summary>
    public abstract class AccessStatusReportBase : AccessControlReport
    {
    }
}
