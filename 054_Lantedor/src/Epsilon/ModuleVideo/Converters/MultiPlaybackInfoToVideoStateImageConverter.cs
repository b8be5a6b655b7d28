using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Config.Enumerations;
using static Lantedor.Sentinel.Common.Enumerations.Images;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Converters
{
    /// <summary>
    /// Converts playback information to an image representing the playback state
    /// </summary>
    public sealed class MultiPlaybackInfoToVideoStateImageConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the System.Windows.Data.MultiBinding produces. The value <see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used. A return value of <see cref="T:System.Windows.DependencyProperty" />.<see cref="F:System.Windows.DependencyProperty.UnsetValue" /> indicates that the converter did not produce a value. A return value of <see cref="T:System.Windows.Data.Binding" />.<see cref="F:System.Windows.Data.Binding.DoNothing" /> indicates that the binding does not transfer the value or use the <see cref="F:System.Windows.Data.BindingBase.FallbackValue" /> or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Zero means no image; it stays zero when the bound values are missing or of the wrong
            // types.
            SmallImage imageName = 0;

            // [0] VideoState + [1] Speed + [2] VideoMode
            if (values.Length == 3 && values[0] is VideoState && values[1] is double && values[2] is VideoMode)
            {
                var videoState = (VideoState)values[0];
                var speed = (double)values[1];
                var videoMode = (VideoMode)values[2];

                // Checks run in priority order: mode, then closing state, then speed. Moving the
                // closing test below the speed tests would hide the buffering icon while seeking.
                if (videoMode == VideoMode.Live)
                {
                    // In live mode this converter shows no playback-state image.
                    imageName = 0;
                }
                else if (videoState == VideoState.Closing)
                {
                    imageName = SmallImage.BufferingIndicator;
                }
                else if (PlaybackHelper.IsSlowMotion(speed))
                {
                    imageName = SmallImage.SlowMotion;
                }
                else if (PlaybackHelper.IsFastForward(speed))
                {
                    imageName = SmallImage.FastForward;
                }
                else if (PlaybackHelper.IsRewind(speed))
                {
                    imageName = SmallImage.Rewind;
                }
                else if (PlaybackHelper.IsPlayingNormally(speed) && videoState == VideoState.Started)
                {
                    imageName = SmallImage.Play;
                }
                else
                {
                    imageName = SmallImage.VideoDark;
                }
            }

            // Do not return anything if we don't want to display anything
            if (imageName == 0)
                return null;

            // A non-zero value is always mapped to an image source here.
            return ImageProvider.GetImageSource(imageName);
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
