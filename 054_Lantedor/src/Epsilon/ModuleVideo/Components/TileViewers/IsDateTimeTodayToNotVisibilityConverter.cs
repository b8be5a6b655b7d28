/*
 * Converts a DateTime binding value into a Visibility: Visible when its calendar date differs from
 * today, and Collapsed when it is today or when the value is not a DateTime. Without a time zone
 * service, both dates are machine-local time. With a service, the binding parameter can set the
 * camera guid, or the video file and collection, and these choose the zone for the value. The
 * current time is taken in the service's own zone.
 */
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.Synergis.Common.Interfaces.Tiles;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    internal sealed class IsDateTimeTodayToNotVisibilityConverter : IValueConverter
    {
        public Guid EntityGuid { get; set; }

        public ITimeZoneService TimeZoneService { get; set; }

        public IVideoFile VideoFile { get; set; }

        public Guid Collection { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var originalDateTime = (DateTime)value;
                var dateTime = originalDateTime.ToLocalTime();
                var currentDateTime = DateTime.Now;

                if (TimeZoneService != null)
                {
                    // Values taken from the parameter are stored in the properties, so they still
                    // apply on later calls whose parameter supplies none.
                    if (parameter is IVideoFileContent)
                    {
                        var videoFileContent = (IVideoFileContent)parameter;
                        VideoFile = videoFileContent.VideoFile;
                        Collection = videoFileContent.Collection;
                    }
                    else if (parameter is IVideoContent)
                    {
                        var videoContent = (IVideoContent)parameter;
                        EntityGuid = videoContent.Camera;
                    }

                    // The zone source has a set precedence: the entity guid first, then the video
                    // file's zone for the collection, and the service default last.
                    if (EntityGuid != Guid.Empty)
                    {
                        dateTime = TimeZoneService.ConvertTimeToLocal(originalDateTime, EntityGuid);
                    }
                    else if (VideoFile != null)
                    {
                        dateTime = TimeZoneService.ConvertTimeToLocal(originalDateTime, VideoFile.GetTimeZone(Collection));
                    }
                    else
                    {
                        dateTime = TimeZoneService.ConvertTimeToLocal(originalDateTime, TimeZoneService.TimeZone);
                    }

                    currentDateTime = TimeZoneService.ConvertTimeToLocal(DateTime.UtcNow, TimeZoneService.TimeZone);
                }

                // Only dates are compared, not times. For example, 23:50 yesterday against 00:10
                // today gives Visible.
                return dateTime.Date != currentDateTime.Date ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
