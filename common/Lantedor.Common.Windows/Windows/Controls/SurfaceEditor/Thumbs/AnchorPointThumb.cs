// Written from its subclasses (047's arc thumbs): a thumb dragged to move one anchor point of a surface editor shape.

namespace Lantedor.Windows.Controls.SurfaceEditor.Thumbs
{
    public class AnchorPointThumb : System.Windows.Controls.Primitives.Thumb
    {
    }
}
