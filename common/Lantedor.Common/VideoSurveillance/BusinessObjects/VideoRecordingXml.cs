// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.BusinessObjects
{
    public class VideoRecordingXml
    {
    }
}
