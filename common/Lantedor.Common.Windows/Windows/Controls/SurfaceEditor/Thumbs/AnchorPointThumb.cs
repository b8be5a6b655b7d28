// Written from its subclasses (047's arc thumbs) and their adorner: a thumb dragged to move one anchor
// point of a surface editor shape, drawn as a square of its size centred on the point.
using System.Windows.Controls.Primitives;

namespace Lantedor.Windows.Controls.SurfaceEditor.Thumbs
{
    public class AnchorPointThumb : Thumb
    {
        /// <summary>The side of the thumb's square, in pixels.</summary>
        public double AnchorPointThumbSize { get; set; } = 7;
    }
}
