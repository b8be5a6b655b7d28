using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.VideoSurveillance.Module.Configurations.ArchiveTransfer.Converters
{
    /// <summary>
    /// Dims temporary transfers to an opacity of 0.65 and leaves all others at 1.0.
    /// </summary>
    internal sealed class TemporaryTransferToOpacityConverter : IValueConverter
    {
       /// <summary>
        /// Gets or sets a value indicating whether the properties are inverted
        /// </summary>
        public bool Inverted
        {
            get;
            set;
        }
       
        /// <summary>
        /// Converts a value. 
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a bool returns the int 1, not the double 1.0. This matters if a
            // binding expects a double.
            if (value is bool)
            {
                // When Inverted is set, false is dimmed instead of true.
                if (Inverted)
                {
                    return !((bool)value) ? 0.65 : 1.0;
                }
                return ((bool)value) ? 0.65 : 1.0;
            }
            return 1;
        }

        /// <summary>
        /// Converting back is not supported.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
