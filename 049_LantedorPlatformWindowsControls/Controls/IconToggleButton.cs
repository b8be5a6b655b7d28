// Written from its callers in 054 (the tile's playback buttons): a toggle button showing an icon.
using System.Windows.Controls.Primitives;

namespace Lantedor.Platform.Windows.Controls
{
    public class IconToggleButton : ToggleButton
    {
    }
}
