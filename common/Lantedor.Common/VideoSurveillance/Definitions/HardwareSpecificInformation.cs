// Written from its callers in 054 (the hardware information dialog).
namespace Lantedor.VideoSurveillance.Definitions
{
    public class HardwareSpecificInformation
    {
    }
}
