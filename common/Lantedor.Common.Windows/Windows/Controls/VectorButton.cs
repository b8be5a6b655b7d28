// Written from its users in 054's XAML (the vault's and the tile controls' buttons, with tooltips and context menus).
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A button whose content is drawn from a vector shape.</summary>
    public class VectorButton : Button
    {
    }
}
