// Written from its callers in 054 (the hardware information dialog).
namespace Lantedor.VideoSurveillance.Common.Definitions
{
    /// <summary>The kind of a decoder of this machine.</summary>
    public enum HardwareType
    {
        CPU,
        GPU,
    }
}
