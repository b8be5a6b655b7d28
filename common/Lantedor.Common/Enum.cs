using System;

namespace Lantedor
{
<<<<<<< HEAD
    /// <summary>Typed parsing of enumerations.</summary>
    public static class Enum<T> where T : struct
    {
        /// <exception cref="ArgumentException">The text names no value of T.</exception>
        public static T Parse(string value, bool ignoreCase = false)
        {
            return (T)System.Enum.Parse(typeof(T), value, ignoreCase);
=======
    /// <summary>Enum parsing typed by the enum.</summary>
    public static class Enum<T> where T : struct
    {
        public static bool TryParse(string value, bool ignoreCase, out T result)
        {
            return Enum.TryParse(value, ignoreCase, out result);
>>>>>>> main
        }
    }
}
