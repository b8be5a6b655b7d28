/*
 * Picks the mouse cursor for a PTZ video surface from four bound booleans, acting as a one-way WPF
 * multi-value converter whose ConvertBack throws. The result is No, Cross or the default Arrow.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    internal sealed class PtzInfoBooleanCursorActionConverter : IMultiValueConverter
    {
        #region Interface implementation

        /// <summary>
        /// Converts from the source type to a Cursor.
        /// </summary>
        /// <param name="values">Array composed of the following elements in the order provided:
        /// 1- (bool) IsPanTilt
        /// 2- (bool) IsOSDActive
        /// 3- (bool) IsDragging
        /// 4- (bool) IsMouseInside
        /// </param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An array with a different count, or any entry that is not a bool, falls through to
            // Arrow instead of failing on the casts below.
            if (values.Length == 4 &&
                values[0] is bool &&
                values[1] is bool &&
                values[2] is bool &&
                values[3] is bool)
            {
                bool isPanTilt = (bool)values[0];
                bool isOSDActive = (bool)values[1];
                bool isDragging = (bool)values[2];
                bool isMouseInside = (bool)values[3];

                // With the mouse outside the surface, Arrow is returned whatever the other three
                // flags say.
                if (isMouseInside)
                {
                    // Example: pan-tilt true, OSD true and dragging false gives No. The same flags
                    // with dragging true match neither branch and give Arrow.
                    if (isPanTilt && isOSDActive && !isDragging)
                    {
                        return Cursors.No;
                    }
                    else if (!isOSDActive && isDragging)
                    {
                        return Cursors.Cross;
                    }
                }
            }

            return Cursors.Arrow;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
