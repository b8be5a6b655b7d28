// Written from its callers in 054: the tile video controls, camera widgets and still frame presenter show the time of
// the video in the zone of its camera or of its video file (the converter is told which) and, with the parameter
// "Date", the date alone.
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Services;

namespace Lantedor.VideoSurveillance.Windows.Controls.Converters
{
    /// <summary>Shows a UTC time of video in the zone of the camera, of the video file, or of the user.</summary>
    public class VideoFileDateTimeToStringConverter : IValueConverter
    {
        /// <summary>The camera whose zone is used; Guid.Empty for a video file.</summary>
        public Guid EntityGuid { get; set; }

        public ITimeZoneService TimeZoneService { get; set; }

        /// <summary>The video file whose zone is used when no camera is set.</summary>
        public IVideoFile VideoFile { get; set; }

        /// <summary>The collection of the file the zone is read for.</summary>
        public Guid Collection { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime))
            {
                return string.Empty;
            }

            var dateTime = (DateTime)value;
            DateTime local;
            if (TimeZoneService == null)
            {
                local = dateTime.ToLocalTime();
            }
            else if (EntityGuid != Guid.Empty)
            {
                local = TimeZoneService.ConvertTimeToLocal(dateTime, EntityGuid);
            }
            else if (VideoFile != null)
            {
                local = TimeZoneService.ConvertTimeToLocal(dateTime, VideoFile.GetTimeZone(Collection));
            }
            else
            {
                local = TimeZoneService.ConvertTimeToLocal(dateTime, TimeZoneService.TimeZone);
            }

            return string.Equals(parameter as string, "Date", StringComparison.Ordinal)
                ? local.ToString("d", culture)
                : local.ToString("G", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
