// Written from its callers in 054: what a unit or device supports, one flag a capability.
namespace Lantedor.VideoSurveillance.Common.Enumerations
{
    [System.Flags]
    public enum VideoEncoderImagingCapabilities : long
    {
        None = 0,
        BacklightCompensationLevel = 1L << 0,
        BacklightCompensationMode = 1L << 1,
        BlueGain = 1L << 2,
        ImageStabilizationLevel = 1L << 3,
        ImageStabilizationMode = 1L << 4,
        IrCutFilterMode = 1L << 5,
        RedGain = 1L << 6,
        Sharpness = 1L << 7,
        WhiteBalance = 1L << 8,
        WideDynamicRangeLevel = 1L << 9,
        WideDynamicRangeMode = 1L << 10,
    }
}
