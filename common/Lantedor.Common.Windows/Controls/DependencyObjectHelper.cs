// Written from its callers in 048 (Tile.RetrieveTileFromVisualTree).
using System.Windows;
using System.Windows.Media;

namespace Lantedor.Windows.Controls
{
    /// <summary>Walks the visual (or, outside it, the logical) tree.</summary>
    public static class DependencyObjectHelper
    {
        /// <summary>The element itself or its nearest ancestor of type T, or null.</summary>
        public static T FindAncestor<T>(this DependencyObject element) where T : DependencyObject
        {
            while (element != null && !(element is T))
                element = element is Visual ? VisualTreeHelper.GetParent(element) ?? LogicalTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            return (T)element;
        }
    }
}
