/*
 * Picks the icon geometry for a camera's recording state in a WPF binding: Disabled and
 * DetectionsOnly map to the slashed camera shape, while Manual, DetectionsOrSchedule and Schedule
 * map to the plain one.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Platform.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Module.Components.TileWidgets
{
    /// <summary>
    /// Converts a RecordingState to a Shape.
    /// </summary>
    public sealed class RecordingStateToShapeConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is RecordingState state)
            {
                // The switch only chooses a Shape, and one GetGeometry call resolves it. An
                // unlisted state passes default(Shape), the enum's zero value, rather than
                // returning null.
                return ShapeProvider.GetGeometry(state switch
                {
                    RecordingState.Disabled => Shape.RecordCameraSlash,
                    RecordingState.Manual => Shape.RecordCamera,
                    RecordingState.DetectionsOnly => Shape.RecordCameraSlash,
                    RecordingState.DetectionsOrSchedule => Shape.RecordCamera,
                    RecordingState.Schedule => Shape.RecordCamera,
                    _ => default(Shape)
                });
            }

            // Any value that is not a RecordingState, including null, yields null.
            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // Only one-way bindings work, because converting back throws.
            throw new NotImplementedException();
        }
    }
}
