/*
 * Shortens a day name string to its first character for compact weekday labels.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class WeekDayToShortStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var day = value as string;
            // Null or empty input gives null instead of throwing from Substring; ConvertBack also
            // returns null.
            if (!string.IsNullOrEmpty(day))
            {                
                return day.Substring(0, 1);                
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
