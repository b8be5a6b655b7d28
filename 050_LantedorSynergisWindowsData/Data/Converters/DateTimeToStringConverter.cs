// Written from its callers in 054 (the archive transfer and restore lists, the vault): a time as the user reads it,
// in local time, or in the entity's zone through the time zone service.
using System;
using System.Globalization;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    public class DateTimeToStringConverter : WorkspaceConverter
    {
        /// <summary>The entity the times are of.</summary>
        public Guid EntityGuid { get; set; }

        /// <summary>When set, times are shown in the zone the entity's times are shown in (054's vault); else in local time.</summary>
        public Lantedor.Synergis.Common.Interfaces.Services.ITimeZoneService TimeZoneService { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime time))
                return value;
            DateTime local = time.Kind != DateTimeKind.Utc ? time
                : TimeZoneService != null ? TimeZoneService.ConvertTimeToLocal(time, EntityGuid) : time.ToLocalTime();
            return local.ToString(culture ?? CultureInfo.CurrentCulture);
        }
    }
}
