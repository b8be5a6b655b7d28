using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data;

namespace Lantedor.Epsilon.ModuleVideo.Converters
{
    /// <summary>
    /// Converts playback information to speed text
    /// </summary>
    public sealed class MultiPlaybackInfoToSpeedStringConverter : IMultiValueConverter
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
            // [0] VideoState + [1] Speed + [2] Video Mode
            if (values.Length == 3 && values[0] is VideoState && values[1] is double && values[2] is VideoMode)
            {
                VideoState videoState = (VideoState)values[0];
                var speed = (double)values[1];
                var videoMode = (VideoMode)values[2];


                // Live video and closing streams show no speed text and fall through to null.
                if (videoMode != VideoMode.Live && (videoState != VideoState.Closing))
                {
                    // If playback is not at normal speed, we display the actual value
                    if (speed <= PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Rewind_Normal) ||
                        speed > PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward_Normal) ||
                        PlaybackHelper.ConvertSpeedToEnumValue(speed) != PlaybackHelper.ePlaybackSpeed.Forward_Normal)
                    {
                        // Compute the speed in text format
                        string speedText = string.Empty;
                        // Forward slow motion is shown as a fraction of normal speed, truncated to
                        // a whole divisor.
                        if (speed > PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Pause) &&
                            speed < PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward_Normal))
                        {
                            speedText += "1/";
                            // For example, with normal speed 1.0 and speed 0.25 this gives "1/4x";
                            // a speed of 0.3 truncates to "1/3x".
                            speedText += (int)(PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward_Normal) / speed);
                        }
                        else if (speed > PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Rewind_Normal) &&
                                 speed < PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Pause))
                        {
                            // Reverse slow motion gets a minus sign and the same fractional form.
                            speedText += "-1/";
                            // Multiplying by -1 makes the divisor positive, so a speed of -0.5
                            // yields "-1/2x".
                            speedText += (int)(PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward_Normal) / speed * -1);
                        }
                        else
                        {
                            // Other speeds are whole multiples of normal speed, truncated toward
                            // zero, so 2.5 shows as "2x" and -4.0 as "-4x".
                            speedText = ((int)(speed / PlaybackHelper.ConvertEnumValueToSpeed(PlaybackHelper.ePlaybackSpeed.Forward_Normal))).ToString();
                        }

                        speedText += "x";

                        return speedText;
                    }
                }

            }

            // Null is also returned when the three values are missing or of the wrong types.
            return null;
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
