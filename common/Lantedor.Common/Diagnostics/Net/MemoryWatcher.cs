// Written from its callers in 054 (the hardware information views): the machine's memory, measured every interval
// while someone listens.
using System;
using System.Threading;

namespace Lantedor.Diagnostics.Net
{
    /// <summary>
    /// A single shared instance whose timer exists only while MemoryUsageCheck has handlers: the
    /// first handler added starts it, and removing the last one disposes it.
    /// </summary>
    public sealed class MemoryWatcher
    {
        public static readonly TimeSpan Interval = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Guards both the delegate and the timer, so add, remove and tick agree on whether the
        /// timer exists.
        /// </summary>
        private readonly object m_lock = new object();
        private EventHandler<MemoryUsageEventArgs> m_memoryUsageCheck;
        private Timer m_timer;

        public static MemoryWatcher Instance { get; } = new MemoryWatcher();

        /// <summary>Raised with each measure; the measures run while the event has listeners.</summary>
        public event EventHandler<MemoryUsageEventArgs> MemoryUsageCheck
        {
            add
            {
                lock (m_lock)
                {
                    m_memoryUsageCheck += value;
                    // A due time of zero makes the first measure run right after the first
                    // subscription, then every Interval.
                    if (m_timer == null && m_memoryUsageCheck != null)
                        m_timer = new Timer(OnTick, null, TimeSpan.Zero, Interval);
                }
            }
            remove
            {
                lock (m_lock)
                {
                    m_memoryUsageCheck -= value;
                    if (m_timer != null && m_memoryUsageCheck == null)
                    {
                        // A tick already under way can still finish after disposal; OnTick then
                        // reads a null delegate and returns.
                        m_timer.Dispose();
                        m_timer = null;
                    }
                }
            }
        }

        private void OnTick(object state)
        {
            EventHandler<MemoryUsageEventArgs> handler;
            lock (m_lock)
                handler = m_memoryUsageCheck;
            if (handler == null)
                return;

            var info = new Microsoft.VisualBasic.Devices.ComputerInfo();
            const double megabyte = 1024 * 1024;
            double total = info.TotalPhysicalMemory / megabyte;
            // Both values are in megabytes. With 16 GiB total and 6 GiB available, total is 16384
            // and used is 16384 - 6144 = 10240.
            double used = total - info.AvailablePhysicalMemory / megabyte;
            handler(this, new MemoryUsageEventArgs(total, used));
        }
    }
}
