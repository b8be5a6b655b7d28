/*
 * Joins the used and total memory values from a multi-binding into one display string, returning
 * an empty string when the input does not fit.
 */
using System;
using System.Globalization;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.HardwareInformation
{
    /// <summary>
    /// Convert memory usage value to a string.
    /// </summary>
    internal sealed class MemoryUsageStringConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs exactly two bound values; any other count gives an empty string instead of an
            // exception.
            if (values.Length != 2)
            {
                return string.Empty;
            }

            // Both values must be boxed doubles; a boxed int such as 16 fails this test and gives
            // an empty string.
            if (!(values[0] is double) || !(values[1] is double))
            {
                return string.Empty;
            }

            var memoryUsage = (double) values[0];
            var totalMemory = (double) values[1];

            // For 3.5 and 16 this gives "3.5 / 16 " followed by text 1515.
            return $"{memoryUsage} / {totalMemory} {TLanguage.GetString(1515)}";
        }
    }
}
