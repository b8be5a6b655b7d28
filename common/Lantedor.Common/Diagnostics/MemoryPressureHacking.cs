// Written from its caller in 048 (Tile, after a snapshot): collects garbage once large images are dropped.
using System;
using System.Threading;

namespace Lantedor.Diagnostics
{
    /// <summary>Collects garbage a short while after the last ResetTimers call.</summary>
    public static class MemoryPressureHacking
    {
        private static readonly Timer s_timer = new Timer(_ => GC.Collect(), null, Timeout.Infinite, Timeout.Infinite);

        /// <summary>Starts the delay again.</summary>
        public static void ResetTimers()
        {
            s_timer.Change(TimeSpan.FromSeconds(5), Timeout.InfiniteTimeSpan);
        }
    }
}
