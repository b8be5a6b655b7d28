/*
 * Formats a transferred data size as localized file size text through TLanguage.FormatFileSize.
 */
using System;
using Lantedor.Windows.Data.Converters;
using Lantedor.Sentinel.Resources;
using System.Globalization;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    internal sealed class TransferredDataSizeToStringConverter : OneWayValueConverter
    {
         /// Converts the value to a string.
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double size = 0;

            // Only double and long are accepted, with long widened to double. An int, null or any
            // other type gives the Unknown text.
            if(value is double)
            {
                size = (double)value;
            }
            else if(value is long)
            {
                size = (long)value;
            }
            else
            {
                return TLanguage.GetString(Tag.Unknown);
            }

            return TLanguage.FormatFileSize(size);
            
        }
    }
}
