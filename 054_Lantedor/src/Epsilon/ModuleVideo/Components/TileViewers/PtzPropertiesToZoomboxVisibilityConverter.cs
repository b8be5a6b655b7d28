/*
 * Decides whether the zoom box overlay is shown from six bound booleans, acting as a one-way WPF
 * multi-value converter whose ConvertBack throws. The result is either Visible or Collapsed.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Components.TileViewers
{
    internal sealed class PtzPropertiesToZoomboxVisibilityConverter : IMultiValueConverter
    {
        #region Interface implementation

        /// <summary>
        /// Converts from the source type to a Visibility.
        /// </summary>
        /// <param name="values">Array composed of the following elements in the order provided:
        /// 1- (bool) MonitorSupportsOSD
        /// 2- (bool) IsDragging
        /// 3- (bool) IsMouseInside
        /// 4- (bool) AllowPTZ
        /// 5- (bool) AllowZoombox
        /// 6- (bool) AllowZoomboxForce
        /// </param>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Collapsed is the default, so any entry that is not a bool or any failed condition
            // hides the zoom box.
            Visibility visibility = Visibility.Collapsed;

            if (values[0] is bool &&
                values[1] is bool &&
                values[2] is bool &&
                values[3] is bool &&
                values[4] is bool &&
                values[5] is bool)
            {
                bool monitorSupportsOSD = (bool)values[0];
                bool isDragging = (bool)values[1];
                bool isMouseInside = (bool)values[2];
                bool isPtzAllowed = (bool)values[3];
                bool isZoomboxConfigAllowed = (bool)values[4];
                bool isZoomboxForceAllowed = (bool)values[5];

                // PTZ permission is required in every case. The force flag alone then shows the
                // box; otherwise OSD support, an active drag, the mouse inside and the config flag
                // must all be true. Example: allowPtz true, force false, dragging false gives
                // Collapsed.
                if (isPtzAllowed &&
                    ((monitorSupportsOSD && isDragging && isMouseInside && isZoomboxConfigAllowed) ||
                    isZoomboxForceAllowed))
                {
                    visibility = Visibility.Visible;
                }
            }

            return visibility;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
