// Written from its callers: 047's MapDiagnosticCtl.xaml and 049's search provider templates.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>Shows a time the Directory stores in UTC as local time.</summary>
    public class UtcToLocalTimeConverter : IValueConverter
    {
        /// <summary>The workspace's time zone service the converter was given; times show in the machine's zone.</summary>
        public Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService TimeZoneService { get; private set; }

        public void Initialize(Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService timeZoneService)
        {
            TimeZoneService = timeZoneService;
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var time = (DateTime)value;
                return time.Kind == DateTimeKind.Local ? time : DateTime.SpecifyKind(time, DateTimeKind.Utc).ToLocalTime();
            }

            return value;
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
