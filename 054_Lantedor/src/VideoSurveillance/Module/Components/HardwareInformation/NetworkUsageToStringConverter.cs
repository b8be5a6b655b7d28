/*
 * Turns an integer network usage value into text, switching to a second format once it reaches
 * 1000.
 */
using System;
using System.Globalization;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.HardwareInformation
{
    /// <summary>
    /// Convert from network usage value to a string.
    /// </summary>
    internal sealed class NetworkUsageToStringConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-int value is treated as 0.
            var networkUsage = value is int ? (int) value : 0;
            // Values under 1000, zero and negatives included, use format 10793 unchanged.
            if (networkUsage < 1000)
            {
                return string.Format(TLanguage.GetString(10793), networkUsage);
            }

            // Decimal division keeps the fraction, so 1500 becomes 1.5 before format 10794.
            var convertedValue = (decimal)networkUsage / 1000;
            return string.Format(TLanguage.GetString(10794), convertedValue);
        }
    }
}
