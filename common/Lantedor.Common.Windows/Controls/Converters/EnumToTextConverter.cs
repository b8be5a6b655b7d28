// Written from its callers in 049 (search filter titles).
using System;
using System.Globalization;
using System.Windows.Data;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Common.Controls.Converters
{
    /// <summary>Shows an enum value as the translated text its [Enumeration] attribute names, else its name.</summary>
    public class EnumToTextConverter : IValueConverter
    {
        public static string ConvertEnumToText(Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            EnumerationAttribute attribute = value.GetEnumerationAttribute();
            return attribute != null ? TLanguage.GetString(attribute.ResourceId) : value.ToString();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var enumValue = value as Enum;
            return enumValue != null ? ConvertEnumToText(enumValue) : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
