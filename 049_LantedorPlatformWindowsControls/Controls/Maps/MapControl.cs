// Written from its callers (047's GeographicMapCanvas): the control that shows a map engine's view.
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Maps
{
    public partial class MapControl : UserControl
    {
    }
}
