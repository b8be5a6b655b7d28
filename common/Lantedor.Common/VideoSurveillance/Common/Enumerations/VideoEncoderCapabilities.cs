// Written from its callers in 054: what a unit or device supports, one flag a capability.
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    [System.Flags]
    public enum VideoEncoderCapabilities : long
    {
        None = 0,
        Brightness = 1L << 0,
        Contrast = 1L << 1,
        Hue = 1L << 2,
        Saturation = 1L << 3,
        SetVideoAnalogFormat = 1L << 4,
        VideoAnalogFormat = 1L << 5,
    }
}
