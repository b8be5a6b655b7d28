/*
 * Multi-binding converter that returns FalseValue only when every bound value is false, and
 * TrueValue otherwise.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.IntrusionDetection.Module.Staging.Converters
{
    public class BooleanOrToVisbilityConverter : IMultiValueConverter
    {
        public Visibility TrueValue { get; set; }

        public Visibility FalseValue { get; set; }

        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Non-bool values count as true, so [false, true] or [false, "x"] give TrueValue.
            // [false, false] gives FalseValue, and so does an empty array.
            return values.All(value => value is bool && !(bool)value) ? FalseValue : TrueValue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
