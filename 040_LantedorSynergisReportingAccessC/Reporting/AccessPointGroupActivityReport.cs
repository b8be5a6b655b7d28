// Written from its callers: 040's door, elevator and area activity reports.
namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>A report of the events of access point groups (doors, elevators, areas).</summary>
    public abstract class AccessPointGroupActivityReport : ActivityReportBase
    {
    }
}
