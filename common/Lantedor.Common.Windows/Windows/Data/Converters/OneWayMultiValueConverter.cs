using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Windows.Data.Converters
{
    /// <summary>A multi-value converter that only converts to the view: converting back is not supported.</summary>
    public abstract class OneWayMultiValueConverter : IMultiValueConverter
    {
        public abstract object Convert(object[] values, Type targetType, object parameter, CultureInfo culture);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
