using Lantedor.Sentinel.Common.DataSet;
using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Resources;
using Lantedor.Synergis.Windows.Data.Converters;

namespace Lantedor.Synergis.Reporting.AccessControl.Converters
{
    /// <summary>
    ///     Total time converter
    /// </summary>
    [ValueConversion(typeof(DataRowView), typeof(string))]
    public class TimeAttendanceTotalTimeConverter : FieldConverter
    {
        /// <summary>
        ///     Total time converter
        /// </summary>
        public TimeAttendanceTotalTimeConverter()
            : base("TotalTime")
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
            if (value != null && value is int)
            {
                // The value is a count of minutes; hours are not capped at 24, so 1500 minutes
                // gives "25:00".
                TimeSpan totalTime = new TimeSpan(0, (int)value, 0);
                // TotalHours is truncated by the int cast and minutes are padded to two digits,
                // e.g. 65 minutes gives "1:05".
                return string.Format("{0}:{1:00}", (int)totalTime.TotalHours, totalTime.Minutes);
            }
            // Non-integer input, including DBNull, shows as null, which the binding turns into its
            // null value.
            return null;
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
            // Printing uses the same format as the screen, with the current culture.
            return ConvertValue(value, null, null, CultureInfo.CurrentCulture);
        }
    }
}
