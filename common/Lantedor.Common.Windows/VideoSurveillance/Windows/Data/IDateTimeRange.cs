// Written from its callers in 054 (the tile's video controls): a range of time.
namespace Lantedor.VideoSurveillance.Windows.Data
{
    public interface IDateTimeRange
    {
    }
}
