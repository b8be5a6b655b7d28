// Written from its callers in 054 (the camera and video file timeline providers, built by their timeline provider
// builders and initialized with the workspace and a query timeout).
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.PlaybackTimeline
{
    /// <summary>Gives a playback timeline the events (recordings, motion, bookmarks) of what a tile plays.</summary>
    public interface ITimelineProvider
    {
        /// <summary>Identifies the provider's queries and events.</summary>
        Guid Identifier { get; }

        /// <summary>True when the user can jump from event to event.</summary>
        bool CanSeekEvents { get; }

        /// <summary>Raised when events the timeline shows are dropped.</summary>
        event EventHandler<TimelineEventsEventArgs> EventsCleared;

        /// <summary>Raised with events a query found.</summary>
        event EventHandler<TimelineEventsEventArgs> QueryResult;

        /// <summary>Raised when a query has ended.</summary>
        event EventHandler QueryCompleted;

        /// <summary>Takes the workspace and the timeout of the provider's queries, in milliseconds.</summary>
        void Initialize(Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace workspace, int timeout);

        /// <summary>Drops what the provider found.</summary>
        void Reset();
    }
}
