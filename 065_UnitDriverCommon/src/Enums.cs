/*
 * Defines the authentication schemes, with explicit uint values that skip some numbers, and the
 * codec kinds, whose values run implicitly from zero in declaration order.
 */
namespace UnitDriverCommon
{

    public enum AuthenticationScheme : uint
    {
        Anonymous = 0,
        Basic = 1,
        ThirdParty = 4,
        UsernameToken = 7,
        Digest = 8,
        // Names the drivers use, added after the last member with the next numbers.
        Negotiate = 9,
        DigestAllowUndefinedQop = 10,
        Unspecified = 11
    }

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("0bcd343e-90a9-4004-b9ea-6a1f2381cffe")]
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
    public enum CodecType
    {
        /// <summary>
        /// Undefined is zero, so an unset CodecType reads as Undefined; it is also the result for
        /// unmatched codec strings.
        /// </summary>
        Undefined,
        H264,
        MPEG4,
        MJPEG,
        Wavelet,
        JPEG2000,
        MPEG2,
        HEVC,
        MPEG2_Impath,
        MXPEG,
        Mpeg2Multiplex,
    }
}
