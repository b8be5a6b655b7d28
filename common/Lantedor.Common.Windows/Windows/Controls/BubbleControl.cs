// Written from its subclass (047's MapBubbleControl): a control drawn as a bubble pointing at what it tells about.

namespace Lantedor.Windows.Controls
{
    public class BubbleControl : System.Windows.Controls.ContentControl
    {
    }
}
