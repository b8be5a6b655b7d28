using System;

namespace Lantedor
{
    /// <summary>Enum parsing typed by the enum.</summary>
    public static class Enum<T> where T : struct
    {
        /// <exception cref="ArgumentException">The text names no value of T.</exception>
        public static T Parse(string value, bool ignoreCase = false)
        {
            return (T)Enum.Parse(typeof(T), value, ignoreCase);
        }

        public static bool TryParse(string value, bool ignoreCase, out T result)
        {
            return Enum.TryParse(value, ignoreCase, out result);
        }
    }
}
