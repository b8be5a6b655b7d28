// Written from its callers in 054 (the camera system status columns show recording and signal states as text).
using System;
using System.Globalization;
using System.Windows.Data;

namespace Lantedor.Platform.Reporting.SystemStatus.Converters
{
    /// <summary>Shows a value of the enum as its translated text (its [Enumeration] attribute), else its name.</summary>
    public class EnumToTextConverter<T> : IValueConverter where T : struct
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is T ? Lantedor.Common.Controls.Converters.EnumToTextConverter.ConvertEnumToText((Enum)value) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
