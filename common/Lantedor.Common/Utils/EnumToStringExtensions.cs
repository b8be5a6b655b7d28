/*
 * Renders any enum value as its usual text, optionally lowercased or uppercased with the invariant
 * culture.
 */
using System;

namespace Lantedor.Utils
{
    public static class EnumToStringExtensions
    {
        /// <summary>The enum's text (flags joined by ", ") in the style asked.</summary>
        public static string ToString(this Enum value, EnumToStringStyle style)
        {
            var text = value.ToString();
            switch (style)
            {
                case EnumToStringStyle.LowerCase:
                    return text.ToLowerInvariant();
                case EnumToStringStyle.UpperCase:
                    return text.ToUpperInvariant();
                // AsIs, and any number outside EnumToStringStyle, returns the text unchanged.
                default:
                    return text;
            }
        }
    }
}
