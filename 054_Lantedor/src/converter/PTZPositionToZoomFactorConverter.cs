/*
 * Formats a PTZ position's Z component as a zoom label for WPF bindings: a Point3D with Z of 2.5
 * gives "2.50x" under the invariant culture, and any other value gives an empty string. Conversion
 * is one-way, because ConvertBack throws.
 */
namespace converter
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media.Media3D;

    internal sealed class PTZPositionToZoomFactorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Point3D)
            {
                return ((Point3D)value).Z.ToString("N2", System.Globalization.CultureInfo.InvariantCulture) + "x";
            }
            else
            {
                return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
