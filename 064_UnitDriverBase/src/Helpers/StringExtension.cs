/*
 * Adds a Contains overload with a StringComparison, true when IndexOf finds value.
 */
using System;

namespace UnitDriverBase.Helpers
{
    public static class StringExtension
    {
        public static bool Contains(this string original, string value, StringComparison comparisonType)
        {
            return original.IndexOf(value, 0, comparisonType) != -1;
        }
    }

}
