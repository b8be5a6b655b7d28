// Written from its callers in 054.
namespace Lantedor.Synergis.Common.XmlBusinessObjects.VideoSurveillance.Configuration
{
    public interface ICameraLensConfiguration
    {
    }
}
