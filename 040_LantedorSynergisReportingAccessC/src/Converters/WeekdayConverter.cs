using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Windows.Data.Converters;
using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Synergis.Reporting.AccessControl.Converters
{
    /// <summary>
    ///     Weekday converter
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class WeekdayConverter : FieldConverter
    {
        /// <summary>
        ///     Weekday converter.
        /// </summary>
        public WeekdayConverter()
            : base("WeekDay")
        {
        }

        /// <summary>
        ///     Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        ///     A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        protected override object ConvertValue(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int; any other type, including DBNull, yields an empty
            // string.
            if (value != null && value is int)
            {
                // The int is read as DayOfWeek, so 0 is Sunday and 6 is Saturday.
                switch ((DayOfWeek)value)
                {
                    case System.DayOfWeek.Monday:
                        return TLanguage.GetString(2011);
                    case System.DayOfWeek.Tuesday:
                        return TLanguage.GetString(2012);
                    case System.DayOfWeek.Wednesday:
                        return TLanguage.GetString(2013);
                    case System.DayOfWeek.Thursday:
                        return TLanguage.GetString(2014);
                    case System.DayOfWeek.Friday:
                        return TLanguage.GetString(2015);
                    case System.DayOfWeek.Saturday:
                        return TLanguage.GetString(2016);
                    case System.DayOfWeek.Sunday:
                        return TLanguage.GetString(2017);
                }
            }
            // Integers outside 0 to 6 match no case and also yield an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Converts the provided field <paramref name="value" /> for printing.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="row">Data source row that owns the value.</param>
        /// <param name="settings">Conversion settings that are provided by Sentinel.Printer</param>
        /// <returns>Value amenable for printing.</returns>
        public override object ConvertForPrinting(object value, DataRow row, Lantedor.Synergis.Windows.Data.Fields.FieldConversionSettings settings)
        {
            // Printing returns the same localized name shown on screen.
            return ConvertValue(value, null, null, CultureInfo.CurrentCulture);
        }
    }
}
