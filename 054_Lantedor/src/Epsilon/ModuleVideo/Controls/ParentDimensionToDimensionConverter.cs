using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Controls
{
    internal sealed class ParentDimensionToDimensionConverter : IValueConverter
    {
        /// <summary>
        /// Convert the value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The converter paramter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns 0 when the value is not a double or the parameter is not a parseable string,
            // so a bad binding collapses the target size rather than throwing.
            double ret = 0;
            double divisor;
            // The parameter is parsed with the current thread culture, not the culture argument,
            // so a decimal separator in it depends on the machine settings.
            if (value is double && parameter is string && double.TryParse(parameter as string, out divisor))
            {
                // Divides the parent's size by the parameter, e.g. a parent width of 300 with
                // parameter "4" gives 75. A parameter of "0" yields infinity or NaN, not 0.
                ret = ((double)value) / divisor;
            }
            return ret;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only; bindings using this converter must not be TwoWay.
            throw new NotSupportedException();
        }
    }
}
