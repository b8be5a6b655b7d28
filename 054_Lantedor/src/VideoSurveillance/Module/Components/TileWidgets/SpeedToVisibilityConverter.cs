/*
 * Maps a playback speed to Visibility: a double outside (HALF, NORMAL], or one that does not map
 * to the NORMAL enum value, gives Visible. Anything else, including values that are not double,
 * gives Collapsed. The test is the same one SpeedToStringConverter uses to choose between a
 * computed label and the fixed 1x.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    [ValueConversion(typeof(double), typeof(Visibility))]
    internal sealed class SpeedToVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Visibility visibility = Visibility.Collapsed;
            if (value is double)
            {
                var speed = (double)value;
                if (speed <= PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.HALF)
                    || speed > PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.NORMAL)
                    || PlaybackHelper.ConvertSpeedToEnumValue(speed) != PlaybackHelper.ePlaybackSpeed.NORMAL)
                {
                    visibility = Visibility.Visible;
                }
            }
            return visibility;
        }
    }
}
