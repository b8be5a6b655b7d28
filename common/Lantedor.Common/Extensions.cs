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

        /// <summary>The items' text joined by the separator (StringExtensions.StringJoin, called through this class by 054).</summary>
        public static string StringJoin(System.Collections.IEnumerable items, string separator)
        {
            return StringExtensions.StringJoin(items, separator);
        }

        /// <summary>
        /// Whether the two lists hold equal items (by the given comparison, else Equals), in the
        /// same order unless the order is ignored. A null list equals an empty one unless told not to.
        /// </summary>
        public static bool ListEquals<T>(this IList<T> list, IList<T> other, bool ignoreOrder, bool nullEqualsEmpty = true, System.Func<T, System.Func<T, bool>> equals = null)
        {
            if (list == null || other == null)
                return list == other || nullEqualsEmpty && (list == null || list.Count == 0) && (other == null || other.Count == 0);
            if (list.Count != other.Count)
                return false;
            System.Func<T, T, bool> same = (a, b) => equals != null ? a != null && equals(a)(b) : Equals(a, b);
            if (!ignoreOrder)
            {
                for (int i = 0; i < list.Count; i++)
                    if (!same(list[i], other[i]))
                        return false;
                return true;
            }
            var remaining = new List<T>(other);
            foreach (var item in list)
            {
                var index = remaining.FindIndex(o => same(item, o));
                if (index < 0)
                    return false;
                remaining.RemoveAt(index);
            }
            return true;
        }

        /// <summary>The assembly's types; when some cannot be loaded, the ones that could (054's plug-in lookups).</summary>
        public static IEnumerable<System.Type> SafeGetTypes(this System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException e)
            {
                return System.Linq.Enumerable.Where(e.Types, t => t != null);
            }
        }

        /// <summary>True when the type implements the interface or derives from the class given (054's PTZ protocol builders found by reflection).</summary>
        public static bool IsImplementationOf(this System.Type type, System.Type baseOrInterface)
        {
            return type != null && baseOrInterface != null && baseOrInterface.IsAssignableFrom(type);
        }

        /// <summary>Adds the items to the collection, in order (054's vault options add the export formats to an observable list).</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }
    }
}
