// Written from its caller in 048 (the tile's context menu).
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    public static class ContextMenuHelper
    {
        /// <summary>Collapses the separators that separate nothing: at either end, or after another separator.</summary>
        public static void HideUselessSeparators(ContextMenu menu)
        {
            bool previousIsSeparator = true;
            FrameworkElement lastSeparator = null;
            foreach (FrameworkElement item in menu.Items.OfType<FrameworkElement>())
            {
                if (item is Separator)
                {
                    item.Visibility = previousIsSeparator ? Visibility.Collapsed : Visibility.Visible;
                    if (!previousIsSeparator)
                        lastSeparator = item;
                    previousIsSeparator = true;
                }
                else if (item.Visibility == Visibility.Visible)
                {
                    previousIsSeparator = false;
                    lastSeparator = null;
                }
            }

            if (lastSeparator != null)
                lastSeparator.Visibility = Visibility.Collapsed;
        }
    }
}
