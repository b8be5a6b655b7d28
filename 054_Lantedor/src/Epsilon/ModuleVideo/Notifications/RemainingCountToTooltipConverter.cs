/*
 * Turns an integer remaining count into localized tooltip text by formatting it into a resource
 * string. Any other value returns UnsetValue, so the binding falls back to its default. This
 * one-way converter throws if a conversion back is attempted.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;

namespace Lantedor.Epsilon.ModuleVideo.Notifications
{
    /// <summary>
    ///   display a tooltip message using the remaining count.
    /// </summary>
    internal sealed class RemainingCountToTooltipConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is int)
            {
                // The boxed int is passed straight to the format string's placeholder.
                return string.Format(TLanguage.GetString(TID.Video_ConversionRemainingCountTooltip), value);
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
