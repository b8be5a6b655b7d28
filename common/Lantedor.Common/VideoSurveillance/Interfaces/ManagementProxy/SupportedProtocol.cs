// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Interfaces.ManagementProxy
{
    public class SupportedProtocol
    {
    }
}
