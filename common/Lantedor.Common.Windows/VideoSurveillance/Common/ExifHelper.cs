// Written from its callers in 054 (a snapshot tagged with its camera's place).
using System;
using System.Globalization;

namespace Lantedor.VideoSurveillance.Common
{
    public static class ExifHelper
    {
        /// <summary>
        /// A latitude or longitude in degrees as the three EXIF rationals of its absolute value,
        /// "degrees/1,minutes/1,hundredths of seconds/100" (the sign goes in the reference tag).
        /// </summary>
        public static string ConvertToExifGpsCoords(double coordinate)
        {
            var value = Math.Abs(coordinate);
            var degrees = (int)Math.Floor(value);
            var minutes = (int)Math.Floor((value - degrees) * 60);
            var seconds = (int)Math.Round(((value - degrees) * 60 - minutes) * 60 * 100);
            return string.Format(CultureInfo.InvariantCulture, "{0}/1,{1}/1,{2}/100", degrees, minutes, seconds);
        }
    }
}
