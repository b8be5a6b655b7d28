// Written from its callers in 049 (search filter titles).
using System;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Common.Controls.Converters
{
    /// <summary>Shows an enum value as the translated text its [Enumeration] attribute names, else its name.</summary>
    public class EnumToTextConverter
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

        /// <summary>The text of the value; with <paramref name="translate"/> false, its name (040's rule member report).</summary>
        public static string ConvertEnumToText(Enum value, bool translate)
        {
            return translate ? ConvertEnumToText(value) : value == null ? string.Empty : value.ToString();
        }
    }
}
