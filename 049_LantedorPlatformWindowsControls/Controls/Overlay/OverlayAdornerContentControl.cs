// Written from its caller in 048 (Tile.xaml): the content control that holds a tile's overlay above its viewers.
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Overlay
{
    /// <summary>Holds the overlay of a tile; with IgnoreOverlay the overlay is not shown.</summary>
    public class OverlayAdornerContentControl : ContentControl
    {
        /// <summary>Gets or sets whether the overlay is left out (the viewers run in this process and draw it themselves).</summary>
        public bool IgnoreOverlay { get; set; }

        /// <summary>Places the overlay again over the control's area.</summary>
        public void Reposition()
        {
            InvalidateArrange();
        }

        /// <summary>Shows the overlay when the control is visible and the overlay is not ignored.</summary>
        public void UpdateVisibility()
        {
            var content = Content as UIElement;
            if (content != null)
                content.Visibility = IsVisible && !IgnoreOverlay ? Visibility.Visible : Visibility.Hidden;
        }
    }
}
