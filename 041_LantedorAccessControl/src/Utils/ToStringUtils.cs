/*
 * Joins any sequence's elements with ", ", treating null as empty, so 1, 2, 3 becomes "1, 2, 3".
 */
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.AccessControl.Utils
{
    public static class ToStringUtils
    {
        public static string EnumerableToString<T>(IEnumerable<T> xs)
        {
            const string Separator = ", ";
            return string.Join<T>(Separator, xs?.ToArray() ?? Enumerable.Empty<T>());
        }
    }
}
