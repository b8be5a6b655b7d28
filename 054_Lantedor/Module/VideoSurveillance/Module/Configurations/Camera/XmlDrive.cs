// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.Module.Configurations.Camera
{
    public class XmlDrive
    {
    }
}
