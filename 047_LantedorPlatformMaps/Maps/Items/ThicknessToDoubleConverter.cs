// Written from its caller (ShapeItem, which binds a shape's stroke to its border): a border thickness
// as a stroke width (its left side) and back.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Platform.Maps.Items
{
    public sealed class ThicknessToDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Thickness ? ((Thickness)value).Left : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double ? new Thickness((double)value) : new Thickness();
        }
    }
}
