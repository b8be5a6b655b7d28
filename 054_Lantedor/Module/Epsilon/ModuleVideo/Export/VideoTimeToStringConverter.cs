// Written from its callers in 054 (the export dialog's list of sequences shows each one's time range): a video
// sequence's begin and end, in the time zone the camera's times are shown in (UTC without the time zone service).
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Synergis.Common.Interfaces.Services;
using Lantedor.VideoSurveillance.Interfaces.Contents;

namespace Lantedor.Epsilon.ModuleVideo.Export
{
    public class VideoTimeToStringConverter : IValueConverter
    {
        /// <summary>Set by the dialog once its workspace is known.</summary>
        public ITimeZoneService TimeZoneService { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sequence = value as IVideoContentSequence;
            if (sequence == null)
                return string.Empty;
            return ToShownTime(sequence.BeginTime, sequence.CameraGuid).ToString(culture) + " - " + ToShownTime(sequence.EndTime, sequence.CameraGuid).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private DateTime ToShownTime(DateTime utc, Guid camera)
        {
            return TimeZoneService == null ? utc : TimeZoneService.ConvertTimeToLocal(utc, camera);
        }
    }
}
