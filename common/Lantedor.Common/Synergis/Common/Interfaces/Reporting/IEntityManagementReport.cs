// Written from its callers: 040's cardholder and credential status reports, which also back the entity management
// pages of the access-control module.
namespace Lantedor.Synergis.Common.Interfaces.Reporting
{
    /// <summary>A report whose rows are the entities a management page lists and edits.</summary>
    public interface IEntityManagementReport : IReport
    {
    }
}
