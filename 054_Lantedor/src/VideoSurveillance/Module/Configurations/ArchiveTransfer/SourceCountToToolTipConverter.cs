/*
 * Turns a source count into tooltip text: the integer 0 gives a localized no-sources warning, and
 * any other value, including null or non-integer values, gives an empty string. ConvertBack
 * returns null, so the binding works in one direction only.
 */
using System;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.VideoSurveillance.Module.Resources;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer
{
    internal sealed class SourceCountToToolTipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int && (int)value == 0)
            {
                return TLanguage.GetString(Lantedor.VideoSurveillance.Module.Resources.Strings.ValidationArchiverTransferContentNoSources);
            }

            return String.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
