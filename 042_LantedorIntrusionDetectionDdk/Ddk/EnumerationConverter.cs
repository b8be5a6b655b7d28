using System;
using System.Reflection;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>
    /// Converts between the kit's public enumerations and the platform's internal ones, by the
    /// <see cref="EnumerationConverterAttribute"/> on each public member.
    /// </summary>
    public static class EnumerationConverter
    {
        /// <summary>The internal value of <paramref name="value"/>; an unmarked value is an error.</summary>
        public static object ConvertToInternal(Enum value)
        {
            var field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            var attribute = field == null ? null : field.GetCustomAttribute<EnumerationConverterAttribute>();
            if (attribute == null)
                throw new ArgumentException(string.Format("{0}.{1} names no internal value.", value.GetType().Name, value), "value");
            return attribute.InternalValue;
        }

        /// <summary>The first member of <typeparamref name="T"/> whose attribute names <paramref name="internalValue"/>.</summary>
        public static bool TryConvertFromInternal<T>(object internalValue, out T value) where T : struct
        {
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = field.GetCustomAttribute<EnumerationConverterAttribute>();
                if (attribute != null && Equals(attribute.InternalValue, internalValue))
                {
                    value = (T)field.GetValue(null);
                    return true;
                }
            }
            value = default(T);
            return false;
        }
    }
}
