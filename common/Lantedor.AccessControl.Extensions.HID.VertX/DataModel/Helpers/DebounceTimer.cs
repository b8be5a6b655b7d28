/*
 * Coalesces bursts of Kick calls into one Elapsed, raised on a thread-pool thread; the timer is
 * created unarmed, so nothing fires before the first Kick.
 */
using System;
using System.Threading;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Helpers
{
    /// <summary>Raises Elapsed once a period has passed without another Kick.</summary>
    public sealed class DebounceTimer : IDisposable
    {
        private readonly Timer m_timer;
        private readonly TimeSpan m_period;

        public DebounceTimer(TimeSpan period)
        {
            m_period = period;
            m_timer = new Timer(_ => Elapsed?.Invoke(this, EventArgs.Empty));
        }

        public event EventHandler Elapsed;

        public void Kick()
        {
            // Each call restarts the full period, and the infinite period makes it fire once.
            m_timer.Change(m_period, Timeout.InfiniteTimeSpan);
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
