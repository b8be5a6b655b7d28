// Written from its callers in 054.
using System;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    /// <summary>An event shown on a playback timeline.</summary>
    public interface ITimelineEvent
    {
        /// <summary>Gets when the event happened (a sequence's start).</summary>
        DateTime EventTime { get; }
    }
}
