using System;

namespace Lantedor
{
    /// <summary>Enum parsing typed by the enum.</summary>
    public static class Enum<T> where T : struct
    {
        public static bool TryParse(string value, bool ignoreCase, out T result)
        {
            return Enum.TryParse(value, ignoreCase, out result);
        }
    }
}
