// Written from its callers in 051 (the archive transfers' bandwidth limit).
using System;
using System.Diagnostics;
using System.Threading;

namespace Lantedor.Video.IO.Helpers
{
    /// <summary>
    /// Limits the bytes a transfer copies per second: whoever copies takes its bytes from the
    /// bucket, which leaks at the rate it was made with. A rate of 0 or less sets no limit.
    /// </summary>
    public class LeakyBucket
    {
        private readonly object m_lock = new object();
        private readonly Stopwatch m_clock = Stopwatch.StartNew();
        private double m_level;
        private double m_lastSeconds;

        public LeakyBucket(long bytesPerSecond)
        {
            BytesPerSecond = bytesPerSecond;
        }

        public long BytesPerSecond { get; private set; }

        /// <summary>Adds the bytes to the bucket, then waits until they have leaked below a second's worth.</summary>
        public void Take(long bytes, CancellationToken cancelToken)
        {
            if (BytesPerSecond <= 0)
                return;
            TimeSpan wait;
            lock (m_lock)
            {
                double now = m_clock.Elapsed.TotalSeconds;
                m_level = Math.Max(0, m_level - (now - m_lastSeconds) * BytesPerSecond) + bytes;
                m_lastSeconds = now;
                wait = TimeSpan.FromSeconds(Math.Max(0, m_level - BytesPerSecond) / BytesPerSecond);
            }
            if (wait > TimeSpan.Zero)
                cancelToken.WaitHandle.WaitOne(wait);
        }
    }
}
