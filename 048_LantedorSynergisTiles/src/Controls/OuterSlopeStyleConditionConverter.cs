namespace Lantedor.Synergis.Tiles.Controls
{
    using System;
    using System.Windows.Data;
    using Epsilon.Common.Interfaces.Pages;
    using Lantedor.Sentinel.Common.Interfaces.Pages;

    /// <summary>
    /// Converter used to define OuterSlop fill link.
    /// </summary>
    public class OuterSlopeStyleConditionConverter : IMultiValueConverter
    {
        /// <summary>
        /// Convert the multiple values into a single boolean.
        /// </summary>
        /// <param name="values">values to convert</param>
        /// <param name="targetType">target type to convert to</param>
        /// <param name="parameter">parameter for the converter</param>
        /// <param name="culture">Culture to convert to</param>
        /// <returns></returns>
        public virtual object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool result = false;
            // Requires exactly four values in the order bool, bool, bool, IPage. Any other shape,
            // including placeholder values while bindings are still resolving, yields false
            // instead of throwing. The result is true only when all three flags are true and the
            // page is an IMonitorPage.
            if (values.Length == 4 && values[0] is bool && values[1] is bool && values[2] is bool && values[3] is IPage)
            {
                bool value1 = (bool)values[0];
                bool value2 = (bool)values[1];
                bool value3 = (bool)values[2];
                IPage page = (IPage)values[3];
                result = value1 && value2 && value3 && page is IMonitorPage;
            }
            return result;
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Used one-way only.
            throw new NotSupportedException();
        }
    }
}
