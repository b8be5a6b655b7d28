using System;
using System.Windows;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    /// <summary>
    /// Converts a recurrence type to a time unit visibility.
    /// </summary>
    internal sealed class RecurrenceToUnitVisibilityConverter : OneWayValueConverter
    {
        /// <summary>
        /// Converts a recurrence type to a time unit visibility.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unit field is shown only for minute and hour recurrences, the ones that
            // RecurrenceToUnitConverter labels.
            if (value is TransferGroupPropertiesDlg.RecurrenceType recurrenceType)
            {
                if (recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Minutely || recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Hourly)
                    return Visibility.Visible;
            }

            return Visibility.Collapsed;
        }
    }
}
