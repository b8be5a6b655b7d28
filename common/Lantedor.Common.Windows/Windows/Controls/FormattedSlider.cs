// Written from its users in 054 (the PTZ widgets' speed slider: its range, its state and whether the mouse is over it).
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A slider whose value the theme shows formatted in its tooltip.</summary>
    public class FormattedSlider : Slider
    {
        public FormattedSlider()
        {
            AutoToolTipPlacement = System.Windows.Controls.Primitives.AutoToolTipPlacement.TopLeft;
        }
    }
}
