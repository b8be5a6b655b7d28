using System;
using System.Windows;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    /// <summary>
    /// Converts a recurrence type to a time range visibility.
    /// </summary>
    internal sealed class RecurrenceToTimeRangeVisibilityConverter : OneWayValueConverter
    {
        /// <summary>
        /// Converts a recurrence type to a time range visibility.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TransferGroupPropertiesDlg.RecurrenceType recurrenceType)
            {
                // A start time of day matters only for daily and weekly recurrences. Every other
                // value, including null or a wrong type, collapses the range.
                if (recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Daily || recurrenceType == TransferGroupPropertiesDlg.RecurrenceType.Weekly)
                {
                    return Visibility.Visible;
                }
            }

            return Visibility.Collapsed;
        }
    }
}
