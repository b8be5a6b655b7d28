// Written from its callers in 054 (the video file timeline's bookmarks): a bookmark on a camera's timeline,
// with the popup it shows.
using System;
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.PlaybackTimeline;

namespace Lantedor.Platform.Windows.Controls.Timeline.Events
{
    public class BookmarkEvent : ITimelineEvent
    {
        public BookmarkEvent(Guid source, Guid camera, DateTime eventTime, string notes)
        {
            Source = source;
            Camera = camera;
            EventTime = eventTime;
            Notes = notes;
        }

        /// <summary>The timeline the bookmark stands on.</summary>
        public Guid Source { get; }

        public Guid Camera { get; }

        public DateTime EventTime { get; }

        public string Notes { get; }

        /// <summary>What the bookmark's popup shows; null for none.</summary>
        public virtual UIElement GetPopupContent(IWorkspace workspace) => null;

        /// <summary>The popup a bookmark of a video file's timeline creates once and shows again.</summary>
        protected BookmarkPopupCtl m_popup;
    }
}
