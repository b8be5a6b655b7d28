// Stand-in for Microsoft's Concurrency and Coordination Runtime (CCR), written from what this
// project's callers use (not from Microsoft's code). The callers import this namespace; it holds
// the scheduling internals shared by the dispatcher threads, the thread pool and the timers.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Microsoft.Ccr.Core.Scheduling
{
    internal static class WorkItems
    {
        private static readonly HashSet<Timer> s_pendingTimers = new HashSet<Timer>();

        /// <summary>Runs work so that nothing it throws reaches (and ends) a worker thread.</summary>
        internal static void Guard(Action work)
        {
            try
            {
                work();
            }
            catch (Exception e)
            {
                Trace.TraceError("CCR: unhandled exception on a worker thread: " + e);
            }
        }

        /// <summary>Runs work once, on a timer thread, after the delay (a negative one counts as zero).</summary>
        internal static void After(TimeSpan delay, Action work)
        {
            if (delay < TimeSpan.Zero) delay = TimeSpan.Zero;
            Timer timer = null;
            timer = new Timer(_ =>
            {
                lock (s_pendingTimers) s_pendingTimers.Remove(timer);
                timer.Dispose();
                Guard(work);
            });
            // Kept referenced until it fires, so the collector does not take it first.
            lock (s_pendingTimers) s_pendingTimers.Add(timer);
            timer.Change(delay, Timeout.InfiniteTimeSpan);
        }
    }
}
