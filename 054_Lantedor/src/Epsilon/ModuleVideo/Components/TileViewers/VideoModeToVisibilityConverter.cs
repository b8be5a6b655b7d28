using Lantedor.Sentinel.Common.Config.Enumerations;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    /// <summary>
    /// Converts <see cref="VideoMode"/> to <see cref="Visibility"/>.
    /// </summary>
    [ValueConversion(typeof(VideoMode), typeof(Visibility))]
    internal sealed class VideoModeToVisibilityConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="VideoMode"/> value to <see cref="Visibility"/>.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="typeTarget">The <see cref="Visibility"/> type.</param>
        /// <param name="parameter">The <see cref="VideoMode"/> parameter.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Returns "<see cref="Visibility.Visible"/>" when the value matches the parameter. Otherwise, returns <see cref="Visibility.Collapsed"/>.</returns>
        public object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // Both sides must be boxed VideoMode values; a null, a string parameter from XAML or
            // any other type falls through to Collapsed.
            if (value is VideoMode && parameter is VideoMode)
            {
                // Compares enum values after unboxing, so two distinct boxes of the same mode
                // still match.
                return (VideoMode)value == (VideoMode)parameter ? Visibility.Visible : Visibility.Collapsed;
            }

            // Any non-matching or unrecognized input hides the element rather than throwing.
            return Visibility.Collapsed;
        }

        /// <summary>
        /// Not supported.
        /// </summary>
        /// <param name="value">Not supported.</param>
        /// <param name="typeTarget">Not supported.</param>
        /// <param name="parameter">Not supported.</param>
        /// <param name="culture">Not supported.</param>
        /// <returns>Not supported.</returns>
        public object ConvertBack(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // Binding is one-way only; a two-way binding reaching this line throws.
            throw new NotImplementedException();
        }
    }
}
