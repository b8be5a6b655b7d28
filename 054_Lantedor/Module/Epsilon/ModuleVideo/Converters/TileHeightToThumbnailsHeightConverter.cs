// Written from its caller in 054 (the tile's video controls size the thumbnails after the tile).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Converters
{
    /// <summary>The height of a tile's thumbnails: a tenth of the tile's height, kept between 20 and 35 (the height the
    /// controls give it until the tile's is known).</summary>
    public class TileHeightToThumbnailsHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double height = value is double ? (double)value : 0d;
            return Math.Max(20d, Math.Min(35d, height / 10d));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
