// Written from its users in 054's and 039's XAML (times stored in UTC shown in the workstation's time).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>A UTC time as the workstation's local time, and back.</summary>
    public sealed class UtcToLocalTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return value;
            var time = (DateTime)value;
            return time.Kind == DateTimeKind.Local ? time : DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
                return value;
            var time = (DateTime)value;
            return time.Kind == DateTimeKind.Utc ? time : time.ToUniversalTime();
        }
    }
}
