using System;
using System.Threading;

namespace Lantedor.Concurrency
{
    /// <summary>A pause in a callflow: it goes on, on a pool thread, once the time has passed.</summary>
    public sealed class SleepContinuation : IContinuation
    {
        private readonly TimeSpan m_duration;

        public SleepContinuation(TimeSpan duration)
        {
            m_duration = duration;
        }

        public SleepContinuation(int milliseconds)
            : this(TimeSpan.FromMilliseconds(milliseconds))
        {
        }

        void IContinuation.Schedule(Action resume)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                resume();
            }, null, m_duration < TimeSpan.Zero ? TimeSpan.Zero : m_duration, Timeout.InfiniteTimeSpan);
        }
    }
}
