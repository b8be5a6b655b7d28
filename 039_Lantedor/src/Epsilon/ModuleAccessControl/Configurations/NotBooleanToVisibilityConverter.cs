/*
 * Inverts a Boolean into a Visibility: false gives Visible, while true, null or any non-Boolean
 * gives Hidden, which keeps the element's layout space.
 */
using System;
using System.Globalization;
using Lantedor.Windows.Data.Converters;

namespace Lantedor.Epsilon.ModuleAccessControl.Configurations
{
    using Boolean = System.Boolean;
    using Visibility = System.Windows.Visibility;

    internal sealed class NotBooleanToVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Boolean && !(Boolean)value) return Visibility.Visible;

            return Visibility.Hidden;
        }
    }
}
