// Written from its callers in 054 (PtzControlPresenter and PtzVideoContentController: "PTZ commands ... are throttled
// on the client side"; every command, stops included, goes through here and is not sent directly).
using System;
using System.Collections.Generic;
using System.Threading;

namespace Lantedor.Epsilon.ModuleVideo.PTZ
{
    /// <summary>
    /// Sends the PTZ commands of the client at most one per interval, in the order they were asked for. A motion
    /// update (pan/tilt, zoom, focus or iris speed) that waits behind others is replaced by a newer one of the same
    /// kind for the same content, so dragging a joystick or the mouse does not flood the camera; stops, presets and
    /// every other command are sent, none dropped. Commands are sent on the thread that queued the first waiting one
    /// (the client's UI thread, where the contents live).
    /// </summary>
    public static class PtzCommandsThrottler
    {
        private static readonly object s_lock = new object();
        private static readonly LinkedList<PtzCommandItem> s_pending = new LinkedList<PtzCommandItem>();
        private static DateTime s_lastSent = DateTime.MinValue;
        private static Timer s_timer;
        private static SynchronizationContext s_context;

        /// <summary>The shortest time between two commands sent.</summary>
        public static TimeSpan Interval { get; set; } = TimeSpan.FromMilliseconds(100);

        /// <summary>Gets the number of commands waiting.</summary>
        public static int PendingCount
        {
            get { lock (s_lock) return s_pending.Count; }
        }

        public static void EnqueueCommand(PtzCommandItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            bool sendNow = false;
            lock (s_lock)
            {
                if (s_pending.Count == 0)
                    s_context = SynchronizationContext.Current;

                // The newest waiting command of this content is replaced when the new one is a newer update of the
                // same motion; anything else of the content keeps its place, and the new command goes last.
                LinkedListNode<PtzCommandItem> superseded = null;
                for (var node = s_pending.Last; node != null; node = node.Previous)
                {
                    if (!ReferenceEquals(node.Value.Content, item.Content))
                        continue;
                    if (item.Supersedes(node.Value))
                        superseded = node;
                    break;
                }
                if (superseded != null)
                    superseded.Value = item;
                else
                    s_pending.AddLast(item);

                TimeSpan wait = s_lastSent + Interval - DateTime.UtcNow;
                if (wait <= TimeSpan.Zero && s_timer == null)
                    sendNow = true;
                else if (s_timer == null)
                    s_timer = new Timer(OnTimer, null, wait > TimeSpan.Zero ? wait : TimeSpan.Zero, Timeout.InfiniteTimeSpan);
            }
            if (sendNow)
                SendNext();
        }

        /// <summary>Drops the commands still waiting for a content (its tile closed).</summary>
        public static void Clear(Synergis.Common.Interfaces.Tiles.IVideoContent content)
        {
            lock (s_lock)
            {
                for (var node = s_pending.First; node != null;)
                {
                    var next = node.Next;
                    if (ReferenceEquals(node.Value.Content, content))
                        s_pending.Remove(node);
                    node = next;
                }
            }
        }

        private static void OnTimer(object state)
        {
            SynchronizationContext context;
            lock (s_lock)
            {
                s_timer?.Dispose();
                s_timer = null;
                context = s_context;
            }
            if (context != null)
                context.Post(_ => SendNext(), null);
            else
                SendNext();
        }

        /// <summary>Sends the oldest waiting command, and arms the timer for the next one.</summary>
        private static void SendNext()
        {
            PtzCommandItem item;
            lock (s_lock)
            {
                if (s_pending.Count == 0)
                    return;
                item = s_pending.First.Value;
                s_pending.RemoveFirst();
                s_lastSent = DateTime.UtcNow;
                if (s_pending.Count > 0 && s_timer == null)
                    s_timer = new Timer(OnTimer, null, Interval, Timeout.InfiniteTimeSpan);
            }
            item.Send();
        }
    }
}
