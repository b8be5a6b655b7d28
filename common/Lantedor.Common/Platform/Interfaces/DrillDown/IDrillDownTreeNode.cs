// Written from its callers in 049 (the drill-down tree nodes).
namespace Lantedor.Platform.Interfaces.DrillDown
{
    /// <summary>
    /// A node of a drill-down tree: the text it shows and whether the user can go to what it
    /// stands for.
    /// </summary>
    public interface IDrillDownTreeNode
    {
    }
}
