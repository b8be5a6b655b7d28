// Written from its callers in 054 (the camera and video file timeline provider builders, components of the
// TimelineProviderBuilder category).
namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    /// <summary>Makes the timeline provider of a kind of content.</summary>
    public interface ITimelineProviderBuilder
    {
        /// <summary>A new provider, initialized with the workspace.</summary>
        ITimelineProvider CreateProvider();
    }
}
