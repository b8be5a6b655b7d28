using System;

namespace Lantedor
{
    /// <summary>Typed parsing of enumerations.</summary>
    public static class Enum<T> where T : struct
    {
        /// <exception cref="ArgumentException">The text names no value of T.</exception>
        public static T Parse(string value, bool ignoreCase = false)
        {
            return (T)System.Enum.Parse(typeof(T), value, ignoreCase);
        }
    }
}
