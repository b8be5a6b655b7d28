/*
 * Maps a camera recording value to a status image on screen and to enum text when printed, casting
 * a boxed int to RecordingState and handing it to shared enum converters; conversion back is not
 * supported.
 */
namespace Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Converters
{
    [System.Windows.Data.ValueConversion(typeof(int), typeof(System.Windows.Media.Imaging.BitmapImage))]
    public sealed class RecordingStateToImageConverter : Lantedor.Synergis.Windows.Data.Converters.FieldConverter
    {
        private readonly Lantedor.Common.Controls.Converters.EnumToImageConverter m_imageConverter = new Lantedor.Common.Controls.Converters.EnumToImageConverter();

        public override object Convert(object value, System.Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any boxed int, zero included, is converted; null or other types return null, so no
            // image is shown.
            if (value is int)
            {
                return m_imageConverter.Convert((Lantedor.Synergis.Common.Enumerations.RecordingState)value, typeTarget, parameter, culture);
            }
            return null;
        }

        public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        public override object ConvertForPrinting(object value, System.Data.DataRow row, Lantedor.Synergis.Windows.Data.Fields.FieldConversionSettings settings)
        {
            // Same int test as Convert, so screen and print output cover the same values.
            if (value is int)
            {
                return Lantedor.Common.Controls.Converters.EnumToTextConverter.ConvertEnumToText((Lantedor.Synergis.Common.Enumerations.RecordingState)value);
            }
            return null;
        }
    }
}
