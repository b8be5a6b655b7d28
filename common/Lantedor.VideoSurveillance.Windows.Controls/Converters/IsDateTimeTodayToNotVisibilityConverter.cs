// Written from its callers in 054 (the tile's video controls): hides a date that is today (the time alone shows).
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.VideoSurveillance.Windows.Controls.Converters
{
    public class IsDateTimeTodayToNotVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime time)
            {
                DateTime local = time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time;
                return local.Date == DateTime.Now.Date ? Visibility.Collapsed : Visibility.Visible;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
