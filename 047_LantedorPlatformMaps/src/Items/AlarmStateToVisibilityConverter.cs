/*
 * Shows an element only when the bound value is the Video alarm state. Any other state, a null, or
 * a value of another type collapses it.
 */
namespace Lantedor.Platform.Maps.Items
{
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Windows.Data.Converters;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Controls;

    internal sealed class AlarmStateToVisibilityConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type check guards the unboxing cast, so a null or mismatched value cannot throw
            // here.
            if (value is AlarmState && (AlarmState)value == AlarmState.Video)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }
    }
}
