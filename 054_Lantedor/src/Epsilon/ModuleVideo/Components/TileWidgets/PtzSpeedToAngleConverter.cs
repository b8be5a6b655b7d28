/*
 * Maps a numeric speed value to a double for one-way WPF bindings; there is no conversion back.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileWidgets
{
    [ValueConversion(typeof(int), typeof(double))]
    internal sealed class PtzSpeedToAngleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // Linear map scaled by 2.4 and offset by -120, so 0 gives -120, 50 gives 0 and 100
            // gives 120.
            return System.Convert.ToDouble(value, culture) * 2.4 - 120.0;
        }

        public object ConvertBack(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // Any two-way binding that writes back through this converter throws here.
            throw new NotSupportedException("ConvertBack not supported");
        }
        #endregion
    }
}
