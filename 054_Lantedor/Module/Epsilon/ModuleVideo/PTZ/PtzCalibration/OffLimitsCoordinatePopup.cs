// Written from its caller in 054 (the PTZ calibration's off-limits warning): a balloon over the image of a calibration
// value that is out of its bounds, showing the value captured and the bound it passed (in the plainest form: the two
// numbers, one under the other; the product's balloon text is not in the checkout).
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Lantedor.Windows.Controls;

namespace Lantedor.Epsilon.ModuleVideo.PTZ.PtzCalibration
{
    public class OffLimitsCoordinatePopup : CustomOpenStatePopup
    {
        public static readonly DependencyProperty ObservedValueProperty =
            DependencyProperty.Register("ObservedValue", typeof(double), typeof(OffLimitsCoordinatePopup), new PropertyMetadata(0.0));

        public static readonly DependencyProperty BoundValueProperty =
            DependencyProperty.Register("BoundValue", typeof(double), typeof(OffLimitsCoordinatePopup), new PropertyMetadata(0.0));

        public static readonly DependencyProperty PropertyMatchProperty =
            DependencyProperty.Register("PropertyMatch", typeof(PropertyMatch), typeof(OffLimitsCoordinatePopup), new PropertyMetadata(null));

        public OffLimitsCoordinatePopup()
        {
            var panel = new StackPanel();
            panel.Children.Add(ValueText(ObservedValueProperty));
            panel.Children.Add(ValueText(BoundValueProperty));
            Child = new Border { Child = panel, Padding = new Thickness(4), Background = SystemColors.InfoBrush, BorderBrush = SystemColors.InfoTextBrush, BorderThickness = new Thickness(1) };
        }

        /// <summary>The value the camera reported.</summary>
        public double ObservedValue
        {
            get { return (double)GetValue(ObservedValueProperty); }
            set { SetValue(ObservedValueProperty, value); }
        }

        /// <summary>The bound the value passed.</summary>
        public double BoundValue
        {
            get { return (double)GetValue(BoundValueProperty); }
            set { SetValue(BoundValueProperty, value); }
        }

        /// <summary>The calibration property the values are of.</summary>
        public PropertyMatch PropertyMatch
        {
            get { return (PropertyMatch)GetValue(PropertyMatchProperty); }
            set { SetValue(PropertyMatchProperty, value); }
        }

        private TextBlock ValueText(DependencyProperty property)
        {
            var text = new TextBlock();
            text.SetBinding(TextBlock.TextProperty, new Binding(property.Name) { Source = this });
            return text;
        }
    }
}
