// Written from its callers in 049 (CategoryDrillDownTreeNode).
namespace Lantedor.Platform.Windows.Controls.DrillDown
{
    /// <summary>
    /// Placeholder node of a category that has no items: no icon, no text, cannot be selected.
    /// </summary>
    public class EmptyDrillDownTreeNode : DrillDownTreeNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyDrillDownTreeNode"/> class.
        /// </summary>
        public EmptyDrillDownTreeNode()
            : base(false)
        {
        }
    }
}
