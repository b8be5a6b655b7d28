/*
 * Converts a bound value one way into localized display text, choosing between two language-table
 * strings by its boolean value.
 */
namespace Lantedor.VideoSurveillance.Module.Options.Peripherals
{
    internal sealed class ButtonConnectionBooleanToStringConverter : Lantedor.Windows.Data.Converters.OneWayValueConverter
    {
        public override object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string text = Lantedor.Sentinel.Resources.TLanguage.GetString(5099);
            // Only a boxed true switches the text; null or any non-bool value keeps the first
            // string.
            if (value is bool && (bool)value)
            {
                text = Lantedor.Sentinel.Resources.TLanguage.GetString(5100);
            }
            return text;
        }
    }
}
