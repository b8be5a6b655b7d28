// Written from its callers: 047's MapDiagnosticCtl.xaml and 049's search provider templates.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>Shows a time the Directory stores in UTC as local time.</summary>
    public class UtcToLocalTimeConverter : IValueConverter
    {
        /// <summary>The workspace's time zone service the converter was given; times show in the machine's zone unless
        /// EntityGuid names the entity whose zone they show in (054's export time range).</summary>
        public Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService TimeZoneService { get; set; }

        /// <summary>The entity (a camera) the times are of; Guid.Empty for none.</summary>
        public Guid EntityGuid { get; set; }

        public void Initialize(Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService timeZoneService)
        {
            TimeZoneService = timeZoneService;
        }

        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var time = (DateTime)value;
                if (time.Kind != DateTimeKind.Local && TimeZoneService != null && EntityGuid != Guid.Empty)
                    return TimeZoneService.ConvertTimeToLocal(DateTime.SpecifyKind(time, DateTimeKind.Utc), EntityGuid);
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
