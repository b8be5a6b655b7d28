// Written from its callers in 054 and 039 (converters and dialogs show times in the user's zone, a camera's zone or a
// video file's zone; the service says when the user changes the zone).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Services
{
    /// <summary>The workspace's time zone setting: the zone times are shown in.</summary>
    public interface ITimeZoneService
    {
        /// <summary>The zone the user chose to show times in.</summary>
        TimeZoneInfo TimeZone { get; }

        /// <summary>True when times of a device are shown in the device's own zone.</summary>
        bool UseDeviceTimezones { get; }

        /// <summary>Raised when the user changes the zone setting.</summary>
        event EventHandler Modified;

        /// <summary>The UTC time in the zone the entity's times are shown in.</summary>
        DateTime ConvertTimeToLocal(DateTime dateTime, Guid entity);

        /// <summary>The UTC time in the zone.</summary>
        DateTime ConvertTimeToLocal(DateTime dateTime, TimeZoneInfo timeZone);

        /// <summary>The time of the zone in UTC.</summary>
        DateTime ConvertTimeToUTC(DateTime dateTime, TimeZoneInfo timeZone);

        /// <summary>The UTC time as text in the zone the entity's times are shown in, with the parts asked for.</summary>
        string ConvertDateTimeToLocalString(DateTime dateTime, Guid entity, DateTimeType type);
    }
}
