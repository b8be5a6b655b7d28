using System;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    /// <summary>
    /// Converts a recurrence type to a maximum frequency.
    /// </summary>
    internal sealed class ReccurenceToMaximumFrequencyConverter : OneWayValueConverter
    {
        /// <summary>
        /// Converts a recurrence type to a maximum frequency.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TransferGroupPropertiesDlg.RecurrenceType recurrenceType)
            {
                // The maximum is 59 for minutes and 23 for hours, so the interval stays under the
                // next larger unit.
                if (recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Minutely)
                    return 59;

                if (recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Hourly)
                    return 23;
            }

            // Every other recurrence, and any non-RecurrenceType value, uses the upper bound of
            // 999.
            return 999;
        }
    }
}
