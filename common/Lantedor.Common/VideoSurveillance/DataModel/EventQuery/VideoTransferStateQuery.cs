// Written from its callers in 054.
namespace Lantedor.VideoSurveillance.DataModel.EventQuery
{
    public class VideoTransferStateQuery
    {
    }
}
