using System;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public static class VideoResolutionsHelpers
    {
        /// <summary>
        /// Parses a resolution value of the form WIDTHxHEIGHT into its integer width and height
        /// </summary>
        /// <param name="resolution">The resolution parameter.</param>
        /// <param name="width">The parsed width, or 0.</param>
        /// <param name="height">The parsed height, or 0.</param>
        /// <returns>true if the value could be parsed, false else.</returns>
        public static bool TryConvertParamValuePairResolution(ParamValuePair resolution, out int width, out int height)
        {
            var toReturn = false;
            width = height = 0;
            try
            {
                // Only a lowercase 'x' splits the value. A value with fewer than two parts, or
                // non-numeric parts, returns false. Extra parts are ignored.
                var values = resolution.Value.Split('x');
                width = int.Parse(values[0]);
                height = int.Parse(values[1]);
                toReturn = true;
            }
            catch (Exception)
            {
            }
            return toReturn;
        }

        public static string ConvertResolutionToParamValue(int width, int height)
        {
            return $"{width}x{height}";
        }
    }
}
