/*
 * Static helpers that turn Samsung text into driver values: a zoom direction string becomes a
 * PtzZoom command, and a pair's text is parsed as bool or Int32, with any parse failure falling
 * back to the type's default.
 */
using System;

namespace SamsungUnitDriver
{
    internal class SamsungHelpers
    {
		#region Public Methods
        public static PtzZoom GetPtzZoom(string zoomDir)
        {
            // The match is exact and case-sensitive, so "Wide", null or any other text gives Stop.
            switch (zoomDir)
            {
                case "wide":
                    return PtzZoom.Out;

                case "tele":
                    return PtzZoom.In;

                default:
                    return PtzZoom.Stop;
            }
        }

        public static bool TryParseBool(SamsungValuePair pair)
        {
            bool result;
            bool.TryParse(pair.Value, out result);
            return result;
        }

        public static Int32 TryParseInt32(SamsungValuePair pair)
        {
            Int32 result;
            Int32.TryParse(pair.Value, out result);
            return result;
        }
        #endregion
    }
}
