using System;
using System.Windows;


namespace Lantedor.Epsilon.ModuleVideo.Video
{
    /// <summary>
    /// This converter is used to translate the size of video overlay message into video message margin. 
    /// Overlay message height + threshold (edge case)
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(double), typeof(Thickness))]
    internal sealed class OverlayMessageToMarginConverter : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Only a boxed double is handled. Null, or an int or any other type, gives a zero margin.
        /// </summary>
        public object Convert(object value, Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is double)
            {
                double overlayMessageHeight = (double) value;

                //Threshold is needed especially when you scroll down/up or switch to another monitor, your could have some edge case when the height is set to some dozen pixel and the threshold 
                //is needed to indent the message slightly farther
                double threshold = overlayMessageHeight > 0 ? 32 : 0;

                return new Thickness(0, overlayMessageHeight + threshold, 0, 0);
            }
            else
            {
                return new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Intended for one-way bindings only. A TwoWay or OneWayToSource binding would reach this
        /// method and throw.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // not needed for 'read-only
            throw new NotImplementedException();
        }
    }

}
