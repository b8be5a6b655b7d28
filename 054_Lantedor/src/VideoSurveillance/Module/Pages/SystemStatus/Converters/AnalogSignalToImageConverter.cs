/*
 * Turns a camera's analog signal value into a status image for display and into enum text for
 * printing, handing both to shared enum converters after casting the raw value to SignalState.
 */
namespace Lantedor.VideoSurveillance.Module.Pages.SystemStatus.Converters
{
    [System.Windows.Data.ValueConversion(typeof(int), typeof(System.Windows.Media.Imaging.BitmapImage))]
    public sealed class AnalogSignalToImageConverter : Lantedor.Synergis.Windows.Data.Converters.FieldConverter
    {
        private readonly Lantedor.Common.Controls.Converters.EnumToImageConverter m_imageConverter = new Lantedor.Common.Controls.Converters.EnumToImageConverter();

        public override object Convert(object value, System.Type typeTarget, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a non-zero boxed byte gets an image; zero, null or any other boxed type,
            // including int, returns null and shows nothing.
            if (value is byte && (byte)value != 0)
            {
                return m_imageConverter.Convert((Lantedor.Synergis.Common.Enumerations.SignalState)value, typeTarget, parameter, culture);
            }
            return null;
        }

        public override object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        public override object ConvertForPrinting(object value, System.Data.DataRow row, Lantedor.Synergis.Windows.Data.Fields.FieldConversionSettings settings)
        {
            // Unlike Convert, a zero byte is still turned into text here.
            if (value is byte)
            {
                return Lantedor.Common.Controls.Converters.EnumToTextConverter.ConvertEnumToText((Lantedor.Synergis.Common.Enumerations.SignalState)value);
            }
            return null;
        }
    }
}
