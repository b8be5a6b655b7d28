// Written from its callers in 039 (the drill-downs find the category of a node through its tree view item).
using System.Windows.Controls;
using Lantedor.Platform.Interfaces.DrillDown;

namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    public static class DrillDownTreeNodeExtensions
    {
        /// <summary>The tree view item the node is shown as (every node of a drill-down tree is one), or null.</summary>
        public static TreeViewItem ToTreeViewItem(this IDrillDownTreeNode node)
        {
            return node as TreeViewItem;
        }
    }
}
