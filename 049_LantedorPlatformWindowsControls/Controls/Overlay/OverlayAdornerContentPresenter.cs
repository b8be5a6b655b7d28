// Written from its caller in 048 (Tile.RetrieveTileFromVisualTree): shows an overlay in the adorner layer.
using System.Windows;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Overlay
{
    /// <summary>The presenter of an overlay in the adorner layer, above the element it adorns.</summary>
    public class OverlayAdornerContentPresenter : ContentPresenter
    {
        /// <summary>Gets or sets the element the overlay is drawn over.</summary>
        public UIElement AdornedElement { get; set; }
    }
}
