using System;
using System.Globalization;
using System.Windows;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    /// <summary>
    /// Converts a recurrence type to a time unit.
    /// </summary>
    internal sealed class RecurrenceToUnitConverter : OneWayValueConverter
    {
        /// <summary>
        /// Converts a recurrence type to a time unit.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only minute and hour recurrences have a unit label. Anything else, including a wrong
            // type, returns null.
            if (value is TransferGroupPropertiesDlg.RecurrenceType recurrenceType)
            {
                if (recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Minutely)
                    return "minutes";

                if (recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Hourly)
                    return "hours";
            }

            return null;
        }
    }
}
