using System;
using System.Data;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Common.Controls.Converters;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Synergis.Windows.Data.Converters;
using Lantedor.Synergis.Windows.Data.Fields;

namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Converters
{
    /// <summary>
    /// Provides a converter from DoorLockState to BitmapImage
    /// </summary>
    [ValueConversion(typeof(DoorLockState), typeof(System.Windows.Media.Imaging.BitmapImage))]
    public sealed class DoorLockedToImageConverter : FieldConverter
    {
        /// <summary>
        /// A single enum image converter is reused for every conversion.
        /// </summary>
        private readonly EnumToImageConverter m_imageConverter;
        
        public DoorLockedToImageConverter()
        {
            m_imageConverter = new EnumToImageConverter();
        }
        
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="typeTarget">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public override object Convert(object value, Type typeTarget, object parameter, CultureInfo culture)
        {
            // The bound value is an int that is cast to DoorLockState; any other type, including
            // null, gives null.
            if (value is int)
            {
                // The cast int is passed as the enum so the image is chosen by lock state.
                return m_imageConverter.Convert((DoorLockState)value, typeTarget, parameter, culture);
            }
            return null;
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: images cannot be turned back into a lock state.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Converts a value to a string when printing.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="row">The row containing the field value being converted.</param>
        /// <param name="settings">Settings related to the conversion</param>
        public override object ConvertForPrinting(object value, DataRow row, FieldConversionSettings settings)
        {
            // Printing uses the enum's text rather than the image; non-int values print nothing.
            if (value is int)
            {
                return EnumToTextConverter.ConvertEnumToText((DoorLockState)value);
            }
            return null;
        }
    }
}
