// Written from its callers in 039 (the door map notification's event time).
using System;
using System.Globalization;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>Shows a time the Directory stores in UTC as local time, as text in the culture's general pattern.</summary>
    public class UtcTimeToLocalStringConverter : UtcToLocalTimeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var local = base.Convert(value, targetType, parameter, culture);
            return local is DateTime time ? time.ToString(culture ?? CultureInfo.CurrentCulture) : local;
        }
    }
}
