using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;
using System;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    /// <summary>
    /// Converts a time and attendance's DateTime object into a date.
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class TimeAttendanceDateConverter : FieldConverter
    {
        /// <summary>
        /// Initializes a new instance of the TimeAttendanceDateConverter class.
        /// </summary>
        public TimeAttendanceDateConverter()
            : base("Date")
        {
        }

        /// <summary>
        /// Converts C# value to UI value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        protected override object ConvertValue(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Non-DateTime values, DBNull included, return null.
            if (value != null && value is DateTime)
            {
                // Formats with the current thread culture, not the culture parameter.
                return ((DateTime)value).ToShortDateString();
            }
            return null;
        }

        /// <summary>
        /// Converts value for printing.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <param name="row">DataRow.</param> 
        /// <param name="settings">Field conversion settings.</param>
        /// <returns>Converted value.</returns>         
        public override object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            // Printing uses the current culture, so a printed date matches the one on screen.
            return ConvertValue(value, null, null, System.Globalization.CultureInfo.CurrentCulture);
        }
    }
}
