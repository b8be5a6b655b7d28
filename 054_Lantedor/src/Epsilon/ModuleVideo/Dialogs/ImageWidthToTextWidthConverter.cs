/*
 * Widens a text area to at least a bound image width: a double width above the limit passes
 * through, and anything else yields the limit. ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Dialogs
{
    public class ImageWidthToTextWidthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is double)
            {
                var imageWidth = (double)value;
                // Only a boxed double parameter counts, so a XAML string parameter falls back to
                // 55. For example, width 40 gives 55 and width 80 gives 80.
                var maxWidth = parameter is double ? (double)parameter : 55;

                return imageWidth > maxWidth ? imageWidth : maxWidth;
            }

            return 55;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
