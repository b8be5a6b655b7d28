/*
 * Turns an integer PTZ speed into slider tooltip text by inserting it into a localized format
 * string; the conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
	[ValueConversion(typeof(int), typeof(string))]
	sealed class PtzSpeedToSliderTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // This is an unboxing cast, so a null or non-int binding value throws here.
            var speed = (int)value;
            return string.Format(TLanguage.GetString(3727), speed);
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException("ConvertBack not supported");
        }
    }
}
