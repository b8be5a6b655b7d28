using System.Collections.Generic;

namespace Lantedor
{
    public static class Extensions
    {
        /// <summary>A new list holding the one item.</summary>
        public static List<T> ObjectToList<T>(this T item)
        {
            return new List<T> { item };
        }
    }
}
