// Written from its callers in 054 (the conversion dialog's durations): a duration as hours, minutes and seconds.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class TimeSpanToStringConverter : IValueConverter
    {
        /// <summary>Gets or sets whether a duration of a day or more shows its days apart (days.hours:minutes:seconds); else
        /// its hours run past 24. True by default.</summary>
        public bool IncludeDays { get; set; } = true;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is TimeSpan span))
                return value;
            if (IncludeDays && span.Days > 0)
                return span.Days.ToString(CultureInfo.InvariantCulture) + "." + span.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
            return ((int)span.TotalHours).ToString("00", CultureInfo.InvariantCulture) + span.ToString(@"\:mm\:ss", CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
