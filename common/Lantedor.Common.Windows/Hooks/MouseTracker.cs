// Written from its callers in 048 (Tile): follows the mouse where WPF does not see it (over other processes' windows).
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Threading;

namespace Lantedor.Windows.Hooks
{
    /// <summary>
    /// Polls the mouse position and buttons while anything tracks it, and tells each tracker of the moves and button
    /// changes. Trackers are counted: one started twice must be stopped twice.
    /// </summary>
    public static class MouseTracker
    {
        private static readonly Dictionary<IMouseTrack, int> s_trackers = new Dictionary<IMouseTrack, int>();
        private static DispatcherTimer s_timer;
        private static System.Drawing.Point s_lastPosition;
        private static MouseButtons s_lastButtons;

        public static void StartTrackingMouse(IMouseTrack tracker)
        {
            int count;
            s_trackers.TryGetValue(tracker, out count);
            s_trackers[tracker] = count + 1;
            if (s_timer == null)
            {
                s_timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(50) };
                s_timer.Tick += OnTick;
            }

            s_timer.Start();
        }

        public static void StopTrackingMouse(IMouseTrack tracker)
        {
            int count;
            if (!s_trackers.TryGetValue(tracker, out count))
                return;
            if (count > 1)
                s_trackers[tracker] = count - 1;
            else
                s_trackers.Remove(tracker);
            if (s_trackers.Count == 0 && s_timer != null)
                s_timer.Stop();
        }

        private static void OnTick(object sender, EventArgs e)
        {
            System.Drawing.Point position = Control.MousePosition;
            MouseButtons buttons = Control.MouseButtons;
            var trackers = new List<IMouseTrack>(s_trackers.Keys);
            if (position != s_lastPosition)
            {
                var args = new MouseEventArgs(buttons, 0, position.X, position.Y, 0);
                trackers.ForEach(t => t.OnTrackMouseMove(args));
            }

            if (buttons != s_lastButtons)
            {
                var args = new MouseEventArgs(buttons | s_lastButtons, 1, position.X, position.Y, 0);
                if ((buttons & ~s_lastButtons) != MouseButtons.None)
                    trackers.ForEach(t => t.OnTrackMouseButtonDown(args));
                else
                    trackers.ForEach(t => t.OnTrackMouseButtonUp(args));
            }

            s_lastPosition = position;
            s_lastButtons = buttons;
        }
    }
}
