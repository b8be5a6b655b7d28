/*
 * Formats a DateTime, treated as UTC, as a short readable time relative to now for a one-way
 * binding. The age comes from subtracting it from DateTime.UtcNow, while day comparisons and shown
 * times use a local conversion chosen by the settable properties: the entity's zone when
 * EntityGuid is set, else the video file's zone for Collection, else the service's own zone, or
 * the machine's local zone when no TimeZoneService is assigned. Passing the string DateMode as the
 * parameter shows only a date when the day differs from today. Values that are not DateTime yield
 * null.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    [ValueConversion(typeof(DateTime), typeof(string))]
    internal sealed class RelativeTimeConverter : OneWayValueConverter
    {
        public Guid EntityGuid { get; set; }

        public ITimeZoneService TimeZoneService { get; set; }

        public IVideoFile VideoFile { get; set; }

        public Guid Collection { get; set; }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                DateTime dateTime = (DateTime)value;
                StringBuilder timeStr = new StringBuilder(20);
                DateTime utcTimeNow = DateTime.UtcNow;
                TimeSpan timeDelta = utcTimeNow - dateTime;
                // Only the exact string DateMode turns on date-only mode; any other parameter,
                // including null, leaves it off.
                bool isDateOnlyMode = parameter is string && (string)parameter == "DateMode";
                // Used as they are when no TimeZoneService is set: both instants in the machine's
                // local zone.
                DateTime convertedTime = dateTime.ToLocalTime();
                DateTime convertedTimeNow = utcTimeNow.ToLocalTime();
                if (TimeZoneService != null)
                {
                    // EntityGuid takes precedence over VideoFile, which takes precedence over the
                    // service's own zone; the input and now always get the same zone, so their
                    // dates compare consistently.
                    if (EntityGuid != Guid.Empty)
                    {
                        convertedTime = TimeZoneService.ConvertTimeToLocal(dateTime, EntityGuid);
                        convertedTimeNow = TimeZoneService.ConvertTimeToLocal(utcTimeNow, EntityGuid);
                    }
                    else if (VideoFile != null)
                    {
                        convertedTime = TimeZoneService.ConvertTimeToLocal(dateTime, VideoFile.GetTimeZone(Collection));
                        convertedTimeNow = TimeZoneService.ConvertTimeToLocal(utcTimeNow, VideoFile.GetTimeZone(Collection));
                    }
                    else
                    {
                        convertedTime = TimeZoneService.ConvertTimeToLocal(dateTime, TimeZoneService.TimeZone);
                        convertedTimeNow = TimeZoneService.ConvertTimeToLocal(utcTimeNow, TimeZoneService.TimeZone);
                    }
                }

                // Checks run in order and the first match wins: in date mode a different local day
                // shows just the date; a future time shows long time, two spaces and date (date
                // only in date mode); under a minute, an hour or a day the seconds, minutes or
                // hours part of the age is shown; then yesterday with a time, a weekday with a
                // time for up to six days back, and a short date beyond that. Example: an age of 1
                // hour 40 minutes falls in the hours case and shows 1.
                if (isDateOnlyMode && convertedTime.Date != convertedTimeNow.Date)
                {
                    timeStr.Append(convertedTime.ToShortDateString());
                }
                else if (timeDelta < TimeSpan.Zero)
                {
                    if (!isDateOnlyMode)
                    {
                        string longTimePattern = CultureInfo.CurrentCulture.DateTimeFormat.LongTimePattern;
                        timeStr.Append(convertedTime.ToString(longTimePattern));
                        timeStr.Append("  ");
                    }
                    timeStr.Append(convertedTime.ToShortDateString());
                }
                else if (timeDelta < TimeSpan.FromMinutes(1))
                    timeStr.AppendFormat(TLanguage.GetString(8030), timeDelta.Seconds); // Resources.SecondsAgoFormat
                else if (timeDelta < TimeSpan.FromHours(1))
                    timeStr.AppendFormat(TLanguage.GetString(8031), timeDelta.Minutes); // Resources.MinutesAgoFormat
                else if (timeDelta < TimeSpan.FromDays(1))
                    timeStr.AppendFormat(TLanguage.GetString(8032), timeDelta.Hours); // Resources.HoursAgoFormat
                else if (convertedTimeNow.Date == convertedTime.Date.AddDays(1))
                    timeStr.AppendFormat(TLanguage.GetString(8033), TLanguage.GetString(8029), String.Format("{0:t}", convertedTime)); // Format.DayTime, Resources.Yesterday
                else if (convertedTimeNow.Date < convertedTime.Date.AddDays(7))
                {
                    // DayOfWeek indexes DayNames directly because both start at Sunday as 0,
                    // giving the current culture's weekday name.
                    string format = DateTimeFormatInfo.CurrentInfo.DayNames[(int)convertedTime.DayOfWeek];
                    timeStr.AppendFormat(TLanguage.GetString(8033), format, String.Format("{0:t}", convertedTime)); // Format.DayTime
                }
                else
                    timeStr.Append(convertedTime.ToShortDateString());

                return timeStr.ToString();
            }

            return null;
        }
    }
}
