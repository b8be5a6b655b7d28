using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs.Snapshots.Converters
{
    /// <summary>
    /// Used to convert a time span into a string
    /// </summary>
    public class TimeSpanToStringConverter : IValueConverter
    {
        /// <summary>
        /// Gets or sets a value indicating whether to shorten string.
        /// </summary>
        /// <value>
        /// <c>true</c> if [shorten string]; otherwise, <c>false</c>.
        /// </value>
        public bool ShortenString { get; set; }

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
            // The unboxing cast throws if the bound value is null or not a TimeSpan.
            TimeSpan timeSpan = (TimeSpan)value;
            // Zero is shown as a localized text rather than as a formatted time.
            if (timeSpan == TimeSpan.Zero)
            {
                return TLanguage.GetString(1716);
            }

            // Without shortening, hours are always shown as two digits and days are dropped, so 1
            // day 2 hours 3 minutes 4 seconds shows as "02:03:04".
            string format = @"hh\:mm\:ss";

            if (ShortenString)
            {
                // Comparisons are inclusive, so exactly one day shows as "1:00:00:00" and exactly
                // one hour shows as "1:00:00".
                if (timeSpan.TotalDays >= 1)
                {
                    format = @"d\:hh\:mm\:ss";
                }
                else if (timeSpan.TotalHours >= 1)
                {
                    format = @"h\:mm\:ss";
                }
                else
                {
                    // Under an hour, minutes are unpadded, so 75 seconds shows as "1:15".
                    format = @"m\:ss";
                }
            }


            return timeSpan.ToString(format);
        }

        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
