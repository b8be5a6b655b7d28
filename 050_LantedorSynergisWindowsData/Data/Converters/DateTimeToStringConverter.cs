// Written from its callers in 054 (the archive transfer and restore lists, the vault): a time as the user reads it,
// in local time.
using System;
using System.Globalization;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class DateTimeToStringConverter : WorkspaceConverter
    {
        /// <summary>The entity the times are of.</summary>
        public Guid EntityGuid { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime time))
                return value;
            DateTime local = time.Kind == DateTimeKind.Utc ? time.ToLocalTime() : time;
            return local.ToString(culture ?? CultureInfo.CurrentCulture);
        }
    }
}
