// Written from its users in 054's XAML (on/off switches bound to a setting, or handling Click).
using System.Windows.Controls.Primitives;

namespace Lantedor.Windows.Controls
{
    /// <summary>An on/off switch: a toggle button that the theme draws as a switch.</summary>
    public class Switch : ToggleButton
    {
    }
}
