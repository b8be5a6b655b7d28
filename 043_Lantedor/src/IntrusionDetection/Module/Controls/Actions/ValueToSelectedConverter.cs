namespace Lantedor.IntrusionDetection.Module.Controls.Actions
{
    /// <summary>
    /// This converter returns True when the value passed is equal to the parameter.
    /// </summary>
    public class ValueToSelectedConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// On a value change, check if the value == parameter. If so return True, False if not.
        /// </summary>
        /// <param name="value">The value to compare.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The value to compare against.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>true/false.</returns>
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // object.Equals treats two nulls as equal and compares by value, so a boxed enum
            // matches an equal boxed enum parameter.
            return object.Equals(value, parameter);
        }

        /// <summary>
        /// Convert back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Parameter.</returns>
        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the parameter only when the target becomes checked; an unchecked target
            // leaves the source as it is.
            if (value is bool && (bool)value)
            {
                return parameter;
            }

            return System.Windows.Data.Binding.DoNothing;
        }

        #endregion
    }
}
