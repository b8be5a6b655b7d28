// Written from its callers in 054.
namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    public class EntityDrillDownTreeNode
    {
    }
}
