// Written from its callers in 054 (the conversion dialog's durations): a duration as hours, minutes and seconds.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class TimeSpanToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TimeSpan span))
                return value;
            return ((int)span.TotalHours).ToString("00", CultureInfo.InvariantCulture) + span.ToString(@"\:mm\:ss", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
