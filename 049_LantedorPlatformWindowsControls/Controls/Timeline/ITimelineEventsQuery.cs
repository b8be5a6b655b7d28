// Written from its callers in 054 (the camera and video file timeline providers).
using System;
using Lantedor.Synergis.Common.Interfaces.Tiles;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    /// <summary>What the timeline asks its providers for: the events of a tile's contents over a time range.</summary>
    public interface ITimelineEventsQuery
    {
        /// <summary>Gets the contents whose events are asked for.</summary>
        ITileContentGroup Content { get; }

        DateTime Start { get; }

        DateTime End { get; }
    }
}
