using System.Text;
using UnitDriverBase;
using UnitDriverCommon;

namespace PelcoVMSUnitDriver
{
    /// <summary>
    /// A get-position command carrying the normalized coordinates that the PTZ fills in.
    /// </summary>
    public class GetPositionCommand : Command
    {
        public PtzNormalizedCoordinates NormalizedCoordinates { get; set; }
    }

    public static class PelcoStringExtensions
    {
        /// <summary>The UTF-8 bytes of a string in Base64 (null gives an empty string).</summary>
        public static string ToBase64(this string text)
        {
            return System.Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? string.Empty));
        }
    }
}
