// Written from its callers (039's temporary card dialog binds a radio button through BooleanConverter.Inverse):
// a converter between booleans.
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Windows.Controls
{
    public sealed class BooleanConverter : IValueConverter
    {
        /// <summary>True as false and false as true, both ways.</summary>
        public static readonly BooleanConverter Inverse = new BooleanConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b ? !b : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b ? !b : value;
        }
    }
}
