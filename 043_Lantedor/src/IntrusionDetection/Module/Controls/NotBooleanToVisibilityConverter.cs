using System;
using System.Globalization;
using System.Windows;

using Lantedor.Windows.Data.Converters;

namespace Lantedor.IntrusionDetection.Module.Controls
{
    /// <summary>
    /// Converts false to visible, true to collapsed.
    /// </summary>
    internal sealed class NotBooleanToVisibilityConverter : OneWayValueConverter
    {
        /// <summary>
        /// Converts with respect to expectations.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not a bool, including null, gives Collapsed, so the panel bound to
            // IsNormalArmHidden only shows on an actual false.
            return value is bool && !(bool)value
                ? Visibility.Visible
                : (object)Visibility.Collapsed;
        }
    }
}
