using System;
using System.Globalization;
using System.Windows;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.HardwareInformation
{
    /// <summary>
    /// We ought to display the processor box, if the number of processors is greater than one.
    /// Therefore Parameter is the number of processors we have.
    /// </summary>
    internal sealed class CountGreaterThanParameterToVisibilityConverter : OneWayValueConverter
    {
        /// <summary>
        /// The parameter is parsed from its string form, so a numeric or text parameter such as "1"
        /// both work; the value must be a boxed int, otherwise the result stays collapsed.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            int number;
            // Only a count strictly greater than the parameter shows the element: with parameter
            // 1, a count of 2 is visible and 1 is collapsed.
            if (Int32.TryParse(parameter.ToString(), out number) &&
                value is int &&
                (int)value > number)
            {
                visibility = Visibility.Visible;
            }

            return visibility;
        }
    }
}
