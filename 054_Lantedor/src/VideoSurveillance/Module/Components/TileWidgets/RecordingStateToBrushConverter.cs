/*
 * Picks the brush used to colour a camera's recording state in a WPF binding: Disabled, Manual and
 * any unlisted state get the application's "ForegroundBrush" resource, the detection states get
 * Crimson and Schedule gets Orange.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    /// <summary>
    /// Converts a RecordingState to a brush.
    /// </summary>
    public sealed class RecordingStateToBrushConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is RecordingState state)
            {
                // FindResource throws if no resource has this key, and "as" turns a non-Brush
                // resource into null.
                var defaultBrush = Application.Current.FindResource("ForegroundBrush") as Brush;
                return state switch
                {
                    RecordingState.Disabled => defaultBrush,
                    RecordingState.Manual => defaultBrush,
                    RecordingState.DetectionsOnly => Brushes.Crimson,
                    RecordingState.DetectionsOrSchedule => Brushes.Crimson,
                    RecordingState.Schedule => Brushes.Orange,
                    _ => defaultBrush
                };
            }

            // Any value that is not a RecordingState, including null, yields null.
            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // The binding must be one-way, since converting back throws.
            throw new NotImplementedException();
        }
    }
}
