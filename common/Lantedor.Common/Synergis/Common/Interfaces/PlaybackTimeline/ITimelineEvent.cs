// Written from its callers in 054.
namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    public interface ITimelineEvent
    {
    }
}
