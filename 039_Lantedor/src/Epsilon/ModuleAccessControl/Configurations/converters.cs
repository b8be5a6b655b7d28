using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Converters;
using System.Threading;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    /// <summary>
    /// Converter that converts from date validity to string.
    /// </summary>
    public sealed class DateValidityToStringConverter : IValueConverter
    {
        #region Member Variables

        /// <summary>
        /// Local string resource for N/A
        /// </summary>
        readonly string m_stringNA;

        /// <summary>
        /// Used for valid dates, so they show as local time without seconds.
        /// </summary>
        readonly UtcTimeToLocalStringWithoutSecondsConverter m_converter;
        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        public DateValidityToStringConverter()
        {
            // Loaded once at construction, so the text follows the language in effect when the
            // converter is created.
            m_stringNA = TLanguage.GetString(1716);
            m_converter = new UtcTimeToLocalStringWithoutSecondsConverter();
        }

        #endregion

        #region IValueConverter Implementation

        /// <summary>
        /// Converts a datetime to its string representation.
        /// </summary>
        /// <param name="value">The datetime value.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>"N/A" if DateTime is invalid, date otherwise.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Invalid means not a DateTime or falling on the first or last day DateTime can hold;
            // comparison is by date only, so any time on those days is also invalid.
            bool isDatesValid = value is DateTime && ((DateTime) value).Date != DateTime.MinValue.Date && ((DateTime) value).Date != DateTime.MaxValue.Date;
            // Valid dates go through the local time converter with the same arguments, which can
            // return null if its base gives no DateTime.
            return !isDatesValid 
                ? m_stringNA
                : m_converter.Convert(value, targetType, parameter, culture);
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Converter that converts from date validity to visibility.
    /// </summary>
    public sealed class DateValidityToVisibilityConverter : IValueConverter
    {
        #region Properties

        /// <summary>
        /// Gets or sets whether this converter must invert its results.
        /// </summary>
        public bool IsInverted { get; set; }

        #endregion

        #region IValueConverter Implementation

        /// <summary>
        /// Converts a datetime to a visibility.
        /// </summary>
        /// <param name="value">The datetime value.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>
        /// Visibile if the DateTime is valid, Hidden otherwise.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non DateTime value, including null, gives no value and so counts as invalid.
            var dateValidity = value as DateTime?;

            // Valid gives Visible and invalid gives Hidden, swapped when IsInverted is set; Hidden
            // keeps the layout space, unlike Collapsed.
            return dateValidity.HasValue && dateValidity.Value.Date != DateTime.MinValue.Date && dateValidity.Value.Date != DateTime.MaxValue.Date ? 
                IsInverted ? Visibility.Hidden : Visibility.Visible : 
                IsInverted ? Visibility.Visible : Visibility.Hidden;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    /// <summary>
    /// Converts a <see cref="DateTime"/> from utc to local time and format as a string with short date and short time pattern without seconds as specified by current system culture.
    /// </summary>
    [ValueConversion(typeof(DateTime), typeof(string))]
    public class UtcTimeToLocalStringWithoutSecondsConverter : UtcToLocalTimeConverter
    {
        /// <summary>
        /// Converts a <see cref="DateTime"/> from utc to local time and format as a string with short date and short time pattern without seconds as specified by current system culture.
        /// </summary>
        /// <param name="value">The date to convert.</param>
        /// <param name="targetType">Unused.</param>
        /// <param name="parameter">Unused.</param>
        /// <param name="culture">Unused.</param>
        /// <returns>The converted date.</returns>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The base result is kept only if it is a DateTime; anything else gives null.
            var converted = base.Convert(value, targetType, parameter, culture) as DateTime?;
            if (converted.HasValue)
            {
                var datePattern = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern;
                var timePattern = Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortTimePattern;

                // Joining the current culture's short patterns with a space drops seconds; for
                // patterns "M/d/yyyy" and "h:mm tt" a value shows as "3/5/2024 2:07 PM". The
                // culture argument is ignored in favour of the thread culture.
                return converted.Value.ToString(datePattern + @" " + timePattern);
            }

            return null;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
