namespace GarvoNo.Sdk
{
    /// <summary>
    /// All conversions use int.Parse or long.Parse, so null throws ArgumentNullException and
    /// non-numeric text throws FormatException.
    /// </summary>
    internal static class StringExtensions
    {
        /// <summary>
        /// Converts a string value to a bool. The value is true when the string parses to 1.
        /// </summary>
        public static bool BoolValue(this string val)
        {
            // Any number other than 1, including 2 or -1, is false.
            return int.Parse(val) == 1;
        }

        /// <summary>
        /// Converts a string value to an int.
        /// </summary>
        public static int IntValue(this string val)
        {
            return int.Parse(val);
        }

        /// <summary>
        /// Converts a string value to a long.
        /// </summary>
        public static long LongValue(this string val)
        {
            return long.Parse(val);
        }
    }
}
