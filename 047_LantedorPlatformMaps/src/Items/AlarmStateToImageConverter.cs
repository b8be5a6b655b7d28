/*
 * Chooses the alarm image for a map item from two bound values. An explicit bitmap in the first
 * slot wins; otherwise the alarm state in the second slot picks the active or the disabled alarm
 * image.
 */
namespace Lantedor.Platform.Maps.Items
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;

    internal sealed class AlarmStateToImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Any other number of bound values falls straight through to the disabled image.
            if (values.Length == 2)
            {
                if (values[0] is System.Windows.Media.Imaging.BitmapSource)
                {
                    return values[0];
                }
                if (values[1] is AlarmState)
                {
                    var alarmState = (AlarmState)values[1];

                    switch (alarmState)
                    {
                        // Face, License and Text states share the active image. Every other state,
                        // and a second value that is not an AlarmState, ends at the disabled
                        // image.
                        case AlarmState.Face:
                        case AlarmState.License:
                        case AlarmState.Text:
                            return ImageProvider.GetImageSource(Images.LargeImage.Alarm);
                    }
                }
            }
            return ImageProvider.GetImageSource(Images.LargeImage.AlarmDisabled);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
