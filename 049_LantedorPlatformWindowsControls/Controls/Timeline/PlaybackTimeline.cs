// Written from its callers in 054 (the tile's video controls and the export range popup): the playback timeline
// with its cursor, current time and selection, and the events its users follow.
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls.Timeline
{
    public class PlaybackTimeline : Control
    {
        public event EventHandler CurrentTimeChanged;

        public event EventHandler CursorTimeChanged;

        public event EventHandler SelectionChanging;

        public event EventHandler SelectionChanged;

        public event EventHandler TimelineMovingStarted;

        public event EventHandler TimelineMovingCompleted;

        public event EventHandler SnapToCursorChanged;

        public event EventHandler<Lantedor.Threading.ExceptionEventArgs> ExceptionOccurred;
    }
}
