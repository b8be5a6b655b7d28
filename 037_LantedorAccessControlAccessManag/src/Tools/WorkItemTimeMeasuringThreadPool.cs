/*
 * Wraps another IThreadPool and measures each work item with two stopwatches: latency from queuing
 * until the item starts on the wrapped pool, and work time from that start until it ends. When an
 * item finishes, successfully or by throwing, both stopped stopwatches are raised together through
 * CompletedWorkItemMeasurement on the thread that ran it.
 */
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Lantedor.AccessControl.AccessManager.Tools
{
    /// <summary>
    /// A thread pool wrapper that pushes measurements of 'work item' time and 'work item latency' (time between when the work
    /// item is queued and when it starts to run)
    /// </summary>
    internal class WorkItemTimeMeasuringThreadPool : IThreadPool, IThreadPoolWrappingOtherResource
    {
        public class InstrumentedThreadPoolMeasurement
        {
            public Stopwatch Latency { get; }
            public Stopwatch Work { get; }

            public InstrumentedThreadPoolMeasurement(Stopwatch Latency, Stopwatch Work)
            {
                this.Latency = Latency;
                this.Work = Work;
            }
        }

        readonly IThreadPool m_wrappedThreadPool;

        public event Action<InstrumentedThreadPoolMeasurement> CompletedWorkItemMeasurement;

        public WorkItemTimeMeasuringThreadPool(IThreadPool wrappedThreadPool)
        {
            m_wrappedThreadPool = wrappedThreadPool;
        }

        public object UnderlyingResourceIdentity => m_wrappedThreadPool;

        /// <summary>The work items run on the wrapped pool, which sees what escapes them.</summary>
        public event Action<Exception> UnhandledException
        {
            add { m_wrappedThreadPool.UnhandledException += value; }
            remove { m_wrappedThreadPool.UnhandledException -= value; }
        }

        public void QueueWorkItem(Action work)
        {
            // Started on the caller's thread and stopped by the wrapper when it begins running.
            // For an item queued at 0 ms, started at 5 ms and ended at 12 ms, Latency reads 5 ms
            // and Work reads 7 ms.
            var swLatency = Stopwatch.StartNew();
            m_wrappedThreadPool.QueueWorkItem(() =>
            {
                swLatency.Stop();
                var swWork = Stopwatch.StartNew();
                try
                {
                    work();
                }
                finally
                {
                    swWork.Stop();
                    // Raised in finally so failed items are reported too; with no subscribers, the
                    // null-conditional skips building the measurement.
                    CompletedWorkItemMeasurement?.Invoke(new InstrumentedThreadPoolMeasurement(swLatency, swWork));
                }
            });
        }

        public void QueueWorkItem(Func<Task> work)
        {
            var swLatency = Stopwatch.StartNew();
            m_wrappedThreadPool.QueueWorkItem(async () =>
            {
                swLatency.Stop();
                var swWork = Stopwatch.StartNew();
                try
                {
                    // Work time includes the whole awaited task, not just the part before its
                    // first await.
                    await work();
                }
                finally
                {
                    swWork.Stop();
                    CompletedWorkItemMeasurement?.Invoke(new InstrumentedThreadPoolMeasurement(swLatency, swWork));
                }
            });
        }
    }
}
