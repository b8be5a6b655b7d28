// Written from its callers in 054 (the camera system status column of blocked cameras shows a check mark).
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Lantedor.Platform.Reporting.SystemStatus.Converters
{
    /// <summary>Shows true as a check mark (a drawn tick) and anything else as nothing.</summary>
    public class BooleanToCheckmarkImageConverter : IValueConverter
    {
        private static readonly ImageSource s_checkmark = CreateCheckmark();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? s_checkmark : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static ImageSource CreateCheckmark()
        {
            var pen = new Pen(Brushes.Green, 2d);
            pen.Freeze();
            var image = new DrawingImage(new GeometryDrawing(null, pen, Geometry.Parse("M1,6 L5,10 L13,2")));
            image.Freeze();
            return image;
        }
    }
}
