/*
 * Static conversion helpers that turn driver settings into camera values. Percentages become
 * bounded device levels, resolution enum values become names, indexes and pixel sizes, bit rates
 * are clamped to a range derived from frame size and rate, and motion zones given as fractions
 * become grid cells or window coordinates. Resolution text comes from attributes on the enum
 * fields. Those attributes are read once per value and cached in a thread-safe dictionary shared
 * by the resolution methods.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using DahuaUnitDriver.DahuaSdk;
using System.Text;
using System.Linq;
using System.Globalization;

namespace DahuaUnitDriver
{
    public class DahuaHelpers
    {
        /// <summary>
        /// Copies exactly length bytes from unmanaged memory into a new managed array.
        /// </summary>
        public static byte[] ConvertByteArray(IntPtr pBuf, uint length)
        {
            var buf = new byte[(int) length];
            Marshal.Copy(pBuf, buf, 0, (int) length);
            return buf;
        }

        /// <summary>
        /// Scales a 0–100 percentage onto min..max and caps at max, e.g. val 50 with 1..6 gives
        /// 300/100+1 = 4, while 100 gives 7, capped to 6.
        /// </summary>
        public static int ConvertValue(int val, int min, int max)
        {
            return Math.Min(val * max / 100 + min, max);
        }

        public static byte ConvertImageQuality(string val)
        {
            return (byte) ConvertValue(int.Parse(val), 1, 6);
        }

        public static byte ConvertMotionSensibility(string val)
        {
            return (byte) ConvertValue(int.Parse(val), 1, 6);
        }

        /// <summary>
        /// Zero passes through as zero. Otherwise the sign is dropped, so -50 becomes 50*8/100+1 =
        /// 5.
        /// </summary>
        public static int ConvertPtzSpeed(int val)
        {
            if (val == 0)
            {
                return val;
            }

            var speed = Math.Abs(val);

            return ConvertValue(speed, 1, 8);
        }

        public static string ConvertModelName(DahuaManufacturer manufacturer, string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
            {
                deviceName = "DVR";
            }

            return deviceName;
        }

        /// <summary>
        /// Builds a comma list from 1 up to maxFrameRate, e.g. 3 gives "1,2,3"; a value of 1 or
        /// less yields only that value.
        /// </summary>
        public static string GetFrameRateList(int maxFrameRate)
        {
            var sb = new StringBuilder();
            for (int i = 1; i < maxFrameRate; i++)
            {
                sb.Append(i + ",");
            }

            sb.Append(maxFrameRate);

            return sb.ToString();
        }

        /// <summary>
        /// The index starts at -1, so the second enum value maps to 0.
        /// GetResolutionDimensionsFromId counts the same way, which keeps the two methods in step.
        /// An unmatched name returns 0.
        /// </summary>
        public static byte GetResolutionId(string resolution, bool ntsc)
        {
            byte resolutionId = 0;

            var i = -1;
            foreach (DahuaNetSdk.Resolution flag in Enum.GetValues(typeof(DahuaNetSdk.Resolution)))
            {
                if (resolution == GetResolutionFromAttribute(flag, ntsc))
                {
                    resolutionId = (byte) i;
                    break;
                }

                i++;
            }

            return resolutionId;
        }

        public static bool GetResolutionDimensionsFromId(byte resolutionId, bool ntsc, ref int width, ref int height)
        {
            var i = -1;
            foreach (DahuaNetSdk.Resolution flag in Enum.GetValues(typeof(DahuaNetSdk.Resolution)))
            {
                if (i == resolutionId)
                {
                    // byName is false here so the NTSC or PAL text, expected as "WIDTHxHEIGHT", is
                    // used instead of the display name.
                    var dimension = GetResolutionFromAttribute(flag, ntsc, false).Split('x');
                    return dimension.Length == 2 && int.TryParse(dimension[0], out width)
                                         && int.TryParse(dimension[1], out height);
                    
                }

                i++;
            }

            return false;
        }

        public static string GetSupportedResolutionList(DahuaNetSdk.Resolution flags, bool ntsc)
        {
            var sb = new StringBuilder();
            foreach (DahuaNetSdk.Resolution flag in Enum.GetValues(typeof(DahuaNetSdk.Resolution)))
            {
                if (flags.HasFlag(flag))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(",");
                    }

                    sb.Append(GetResolutionFromAttribute(flag, ntsc));
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Filled lazily by GetResolutionFromAttribute; values without a ResolutionAttribute are
        /// never stored and are looked up by reflection on every call.
        /// </summary>
        private static readonly ConcurrentDictionary<DahuaNetSdk.Resolution, ResolutionAttribute> s_resolutionAttributes =
            new ConcurrentDictionary<DahuaNetSdk.Resolution, ResolutionAttribute>();

        /// <summary>
        /// Returns the attribute's Name when byName is set and a name exists, otherwise its NTSC or
        /// PAL text; an enum value with no attribute yields an empty string.
        /// </summary>
        public static string GetResolutionFromAttribute(DahuaNetSdk.Resolution resolutionFlag, bool ntsc, bool byName = true)
        {
            ResolutionAttribute attribute;

            if (!s_resolutionAttributes.TryGetValue(resolutionFlag, out attribute))
            {
                ResolutionAttribute[] attributes = null;
                var fi = typeof(DahuaNetSdk.Resolution).GetField(resolutionFlag.ToString());
                if (fi != null)
                {
                    attributes = fi.GetCustomAttributes(typeof(ResolutionAttribute), false) as ResolutionAttribute[];
                }

                if (attributes != null && attributes.Length != 0)
                {
                    attribute = attributes[0];
                    // TryAdd lets concurrent callers race harmlessly, since each would store the
                    // same attribute.
                    s_resolutionAttributes.TryAdd(resolutionFlag, attribute);
                }
            }

            var resolution = string.Empty;
            if (attribute != null)
            {
                if (byName && !string.IsNullOrEmpty(attribute.Name))
                {
                    resolution = attribute.Name;
                }
                else
                {
                    resolution = ntsc ? attribute.Ntsc : attribute.Pal;
                }
            }

            return resolution;
        }

        public static string ConvertToOmnicastPlaybackFormat(DateTime time)
        {
            // The Z is literal text in the pattern; the time is written as given, without any time
            // zone conversion.
            return time.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        }

        /// <summary>
        /// Returns currentBitrate when it lies between the computed minimum and maximum, otherwise
        /// the minimum. For 352x288 at 25 fps: base_fps 50, divider 3, minimum
        /// 52*25*7*101376/50/101376 = 182, rounded to 192; maximum 1040, rounded to 1024, then
        /// capped by maxBitRate.
        /// </summary>
        public static ushort GetCorrectBitRate(int maxBitRate, ushort currentBitrate, int width, int height, int fps)
        {
            // Zero fps would divide by zero below, so the current value is kept.
            if (fps == 0)
            {
                return currentBitrate;
            }
            long area = width * height;
            long base_fps = fps * 2;
            long divider = 1;

            if (fps > 6 && fps < 19)
            {
                divider = 2;
            }
            else if (fps >= 19)
            {
                divider = 3;
            }

            var minBitRate = (base_fps + divider - 1) * fps * 7;
            minBitRate = (int)(area * minBitRate / base_fps / 101376);
            if (minBitRate > 4)
            {
                minBitRate = RoundBitRate((int)minBitRate);
            }

            var maxBitRateForStream = (base_fps + divider - 1) * fps * 40;
            var max = (int)(area * maxBitRateForStream / base_fps / 101376);
            if (max > 4)
            {
                max = RoundBitRate((int) max);
            }
         
            max = Math.Min(max, maxBitRate);
            if (currentBitrate < minBitRate || currentBitrate > max)
            {
                return (ushort) minBitRate;
            }

            return currentBitrate;
        }

        /// <summary>
        /// Rounds to the nearest quarter of the largest power of two not above the value, e.g. 182:
        /// d = 128/4 = 32, remainder 22 is at least 16, so the result is 192.
        /// </summary>
        private static int RoundBitRate(int bitrate)
        {
            var d = (1 << (int)Math.Log(bitrate, 2)) / 4;
            if (d != 0)
            {
                var rem = bitrate % d;
                bitrate -= rem;
                if (rem >= (d / 2))
                {
                    bitrate += d;
                }
            }

            return bitrate;
        }

        /// <summary>
        /// Zone is "startRow,startCol,endRow,endCol" as fractions; any other count of parts leaves
        /// the array untouched.
        /// </summary>
        public static void ConvertMotionStringToArray(string zone, byte[] array, int nbRow, int nbCol)
        {
            var parts =
                zone.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();

            if (parts.Length != 4)
            {
                return;
            }

            var startRow = (int)(parts[0] * nbRow);
            var startCol = (int)(parts[1] * nbCol);
            var endRow = (int)(parts[2] * nbRow);
            var endCol = (int)(parts[3] * nbCol);
            // Cleared only after the zone parses, so every earlier cell is dropped before the new
            // rectangle is set.
            Array.Clear(array, 0, array.Length);
            for (var r = startRow; r < endRow; r++)
            {
                for (var c = startCol; c < endCol; c++)
                {
                    array[r * 32 + c] = 1;
                }
            }
        }

        /// <summary>
        /// Scales the four fractions onto 0..8191, e.g. 0.5 becomes 4095; any other count of parts
        /// leaves the references unchanged.
        /// </summary>
        public static void ConvertMotionZonePositionToWindow(string zone, ref int left, ref int top, ref int right, ref int bottom)
        {
            var parts =
                zone.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();

            if (parts.Length != 4)
            {
                return;
            }

            left = (int)(parts[0] * 8191);
            top = (int)(parts[1] * 8191);
            right = (int)(parts[2] * 8191);
            bottom = (int)(parts[3] * 8191);
        }
    }
}
