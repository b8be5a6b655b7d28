using System.Collections.Generic;

namespace Lantedor
{
    /// <summary>Small extensions every part of the platform reaches through its root namespace.</summary>
    public static class Extensions
    {
        /// <summary>A new list holding the one item (as <see cref="Synergis.Common.Extensions.ObjectExtensions.ObjectToList{T}"/>).</summary>
        public static List<T> ObjectToList<T>(this T item)
        {
            return Synergis.Common.Extensions.ObjectExtensions.ObjectToList(item);
        }
    }
}
