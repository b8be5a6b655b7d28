using System;
using System.Windows;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    /// <summary>
    /// Converts a recurrence type to a the weekly options visibility.
    /// </summary>
    internal sealed class RecurrenceToWeeklyVisibilityConverter : OneWayValueConverter
    {
        /// <summary>
        /// Converts a recurrence type to a the weekly options visibility.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-RecurrenceType value gives Collapsed, so the day options show only for
            // Weekly.
            return value is TransferGroupPropertiesDlg.RecurrenceType && (TransferGroupPropertiesDlg.RecurrenceType)value == TransferGroupPropertiesDlg.RecurrenceType.Weekly ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
