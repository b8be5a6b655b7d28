namespace Lantedor.Epsilon.ModuleAccessControl.Pages.CredentialEnrollment
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    /// <summary>
    /// MaximumCredentialCountToIsEnabledConverter
    /// </summary>
    public class MaxCredentialCountToIsEnabledConverter : IValueConverter
    {
        #region Public Methods and Operators

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns true only for an int below 5000; 4999 gives true, 5000 gives false, and any
            // non-int value, including null, gives false.
            return value is int ? ((int)value) < 5000 : false;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only: a TwoWay binding that uses this converter throws when writing back.
            throw new NotSupportedException();
        }

        #endregion Public Methods and Operators
    }
}
