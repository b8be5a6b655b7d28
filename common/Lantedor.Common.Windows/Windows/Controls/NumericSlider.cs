// Written from its users in 054's XAML (the hardware tab's image stabilization level).
using System.Windows.Controls;

namespace Lantedor.Windows.Controls
{
    /// <summary>A slider of whole numbers.</summary>
    public class NumericSlider : Slider
    {
        public NumericSlider()
        {
            IsSnapToTickEnabled = true;
            TickFrequency = 1;
        }
    }
}
