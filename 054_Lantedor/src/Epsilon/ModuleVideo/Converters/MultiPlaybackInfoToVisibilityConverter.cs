using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Converters
{
    /// <summary>
    /// Converts playback information to a visibility value
    /// </summary>
    public sealed class MultiPlaybackInfoToVisibilityConverter : IMultiValueConverter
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
            // [0] VideoState + [1] Speed + [2] VideoMode
            if (values.Length == 3 && values[0] is VideoState && values[1] is double && values[2] is VideoMode)
            {
                VideoState videoState = (VideoState)values[0];
                var speed = (double)values[1];
                var videoMode = (VideoMode)values[2];

                // Live video never shows the playback indicator.
                if (videoMode == VideoMode.Live)
                {
                    return Visibility.Collapsed;
                }

                // A closing stream is always visible, whatever the speed.
                if (videoState == VideoState.Closing)
                {
                    return Visibility.Visible;
                }

                // At normal forward speed the indicator stays hidden, even when playing.
                if (PlaybackHelper.ConvertSpeedToEnumValue(speed) != PlaybackHelper.ePlaybackSpeed.Forward_Normal)
                {
                    // Non-normal speed shows the indicator only while started, paused or ready to
                    // play; any other state collapses it.
                    if (videoState == VideoState.Started || videoState == VideoState.Paused || videoState == VideoState.ReadyToPlay)
                    {
                        return Visibility.Visible;
                    }
                }
            }

            // Collapsed is also the result for missing or mistyped bound values.
            return Visibility.Collapsed;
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
