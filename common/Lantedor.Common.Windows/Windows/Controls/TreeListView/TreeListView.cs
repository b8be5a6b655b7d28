// Written from its caller in 039 (the access-control unit's peripherals list, sorted by its columns).
using System.Windows.Controls;

namespace Lantedor.Windows.Controls.TreeListView
{
    /// <summary>A tree whose rows are laid out in the columns of a grid view.</summary>
    public class TreeListView : TreeView
    {
        /// <summary>The columns every row shows.</summary>
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();
    }
}
