/*
 * Turns a DateTime value, treated as UTC, into a short display string for a tile. The value and
 * the current time are first moved into one local time zone, chosen in this order: the entity's
 * time zone, then the video file's time zone for the collection, then the service's default, and
 * otherwise the machine's local zone. Values from an earlier local day show localized string 8029,
 * a weekday name or a short date. Past values from the same local day show elapsed seconds,
 * minutes or hours.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.TileView
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    internal sealed class RelativeTimeOrDateConverter : OneWayValueConverter
    {
        #region Public Properties

        public Guid EntityGuid { get; set; }
        public ITimeZoneService TimeZoneService { get; set; }
        public IVideoFile VideoFile { get; set; }
        public Guid Collection { get; set; }

        #endregion

        #region IValueConverter Members

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and any non-DateTime value give null, not an empty string.
            if (!(value is DateTime))
                return null;

            DateTime item = (DateTime)value;
            StringBuilder ret = new StringBuilder(20);

            DateTime now = DateTime.UtcNow;
            // The elapsed time is measured in UTC, so it is negative when the value lies in the
            // future.
            TimeSpan diff = (now - item);
            DateTime localDate = item.ToLocalTime();
            DateTime localNow = now.ToLocalTime();

            // Without a time zone service, the local times from ToLocalTime use the machine's
            // zone.
            if (TimeZoneService != null)
            {
                if (EntityGuid != Guid.Empty)
                {
                    localDate = TimeZoneService.ConvertTimeToLocal(item, EntityGuid);
                    localNow = TimeZoneService.ConvertTimeToLocal(now, EntityGuid);
                }
                else if (VideoFile != null)
                {
                    localDate = TimeZoneService.ConvertTimeToLocal(item, VideoFile.GetTimeZone(Collection));
                    localNow = TimeZoneService.ConvertTimeToLocal(now, VideoFile.GetTimeZone(Collection));
                }
                else
                {
                    localDate = TimeZoneService.ConvertTimeToLocal(item, TimeZoneService.TimeZone);
                    localNow = TimeZoneService.ConvertTimeToLocal(now, TimeZoneService.TimeZone);
                }
            }

            // This tests calendar days in the chosen zone, while diff.Days counts whole elapsed
            // days. For example, 30 hours ago gives Days 1 and string 8029, but 20 hours ago
            // across midnight gives Days 0 and a weekday name.
            if (localDate.Date != localNow.Date)
            {
                if (diff.Days == 1)
                {
                    ret.Append(TLanguage.GetString(8029));
                }
                else if (diff.Days < 6)
                {
                    // DayOfWeek counts from Sunday as 0, which is the index DayNames expects. If
                    // CurrentInfo is null, nothing is appended.
                    if (DateTimeFormatInfo.CurrentInfo != null)
                        ret.Append(DateTimeFormatInfo.CurrentInfo.DayNames[(int)localDate.DayOfWeek]);
                }
                else
                {
                    ret.Append(localDate.ToShortDateString());
                }
            }
            else if (diff < TimeSpan.Zero) //Item Date is in the future
            {
                // A future value on the same local day shows its date, not a relative time.
                ret.Append(localDate.ToShortDateString());
            }
            else if (diff < TimeSpan.FromMinutes(1))
            {
                // Only the seconds component is used, so 45.7 seconds shows 45.
                ret.AppendFormat(TLanguage.GetString(8030), diff.Seconds);
            }
            else if (diff < TimeSpan.FromHours(1))
            {
                // For example, 90 seconds gives Minutes 1.
                ret.AppendFormat(TLanguage.GetString(8031), diff.Minutes);
            }
            else if (diff < TimeSpan.FromDays(1))
            {
                ret.AppendFormat(TLanguage.GetString(8032), diff.Hours);
            }
            else if (localNow.Date == localDate.Date.AddDays(1))
            {
                ret.AppendFormat(TLanguage.GetString(8033), TLanguage.GetString(8029), string.Format("{0:t}", localDate));
            }
            else if (localNow.Date < localDate.Date.AddDays(7))
            {
                if (DateTimeFormatInfo.CurrentInfo != null)
                {
                    string dayOfWeek = DateTimeFormatInfo.CurrentInfo.DayNames[(int)localDate.DayOfWeek];
                    ret.AppendFormat(TLanguage.GetString(8033), dayOfWeek, string.Format("{0:t}", localDate));
                }
            }
            else
            {
                ret.Append(localDate.ToShortDateString());
            }

            // This can be an empty string when no branch appended anything.
            return ret.ToString();
        }
        #endregion
    }
}
