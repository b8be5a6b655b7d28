// Written from its caller in 048 (Tile).
using System;
using System.Threading;

namespace Lantedor.Threading
{
    /// <summary>Runs work items on the thread pool.</summary>
    public static class GlobalWorkScheduler
    {
        /// <summary>Runs the work on the thread pool once the delay (in milliseconds) has passed.</summary>
        public static void QueueWorkItem(Action work, int delay)
        {
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                work();
            }, null, Timeout.Infinite, Timeout.Infinite);
            timer.Change(delay, Timeout.Infinite);
        }
    }
}
