// Written from its callers in 054 (the system status converters): the catalogue image of an enum value.
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Common.Controls.Converters
{
    public class EnumToImageConverter : IValueConverter
    {
        /// <summary>The image of the value (ImageProvider's catalogue), or null when it is not an enum value or has none.</summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum image ? ImageProvider.GetImageSource(image) : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
