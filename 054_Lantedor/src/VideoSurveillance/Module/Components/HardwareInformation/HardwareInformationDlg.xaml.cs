/*
 * Two one-way WPF value converters: one turns true into a star grid width and any other value into
 * 0, the other makes an element visible only when a bound int equals the integer parsed from the
 * converter parameter.
 */
namespace Lantedor.VideoSurveillance.Module.Components.HardwareInformation
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    using Lantedor.Platform.Windows.Controls;
    using Lantedor.VideoSurveillance.Common.Definitions;
    using Lantedor.VideoSurveillance.Module.Properties;

    using Lantedor.Windows.Data.Converters;

    internal sealed class BoolToWidthConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && (bool)value)
            {
                return "*";
            }
            return 0;
        }
    }

    internal sealed class CountEqualParameterToVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var visibility = Visibility.Collapsed;

            // A parameter of "2" with a bound value of 2 gives Visible; a value of 3 or a
            // non-numeric parameter stays Collapsed.
            if (int.TryParse(parameter.ToString(), out var count) && value is int && (int)value == count)
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }
    }
}
