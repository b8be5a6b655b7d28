using System.Collections;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Lantedor
{
    public static class StringExtensions
    {
        /// <summary>The items' text joined by the separator; a null sequence gives an empty string.</summary>
        public static string StringJoin(this IEnumerable items, string separator)
        {
            return items == null ? string.Empty : string.Join(separator, items.Cast<object>());
        }

        /// <summary>True when both strings are equal, case aside.</summary>
        public static bool EqualsIgnoreCase(this string text, string other)
        {
            return string.Equals(text, other, System.StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Appends a formatted line.</summary>
        public static StringBuilder AppendLine(this StringBuilder builder, string format, params object[] args)
        {
            return builder.AppendFormat(CultureInfo.InvariantCulture, format, args).AppendLine();
        }
    }
}
