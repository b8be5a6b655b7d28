// Written from its caller in 048 (TileCommandMenu sizes the tile number after the tile).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Windows.Data.Converters
{
    /// <summary>The font size of a tile's number: a tenth of the tile's height, kept between 10 and 48.</summary>
    public class TileHeightToFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double height = value is double ? (double)value : 0d;
            return Math.Max(10d, Math.Min(48d, height / 10d));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
