// Written from its callers in 054 (the quality calibration service and the hardware information views).
using System;
using System.Diagnostics;
using System.Threading;

namespace Lantedor.Diagnostics.Performance
{
    /// <summary>
    /// Measures the process's CPU usage every interval while someone uses it (StartUsing and
    /// StopUsing are counted) and reports each measure through CpuUsageCheck.
    /// </summary>
    public sealed class CpuWatcher
    {
        public static readonly TimeSpan Interval = TimeSpan.FromSeconds(2);
        private readonly object m_lock = new object();
        private int m_users;
        private Timer m_timer;
        private TimeSpan m_lastCpuTime;
        private DateTime m_lastTime;

        public static CpuWatcher Instance { get; } = new CpuWatcher();

        public event EventHandler<CpuUsageEventArgs> CpuUsageCheck;

        public void StartUsing()
        {
            lock (m_lock)
            {
                if (m_users++ > 0)
                    return;
                Sample(out m_lastCpuTime, out m_lastTime);
                m_timer = new Timer(OnTick, null, Interval, Interval);
            }
        }

        public void StopUsing()
        {
            lock (m_lock)
            {
                if (m_users == 0 || --m_users > 0)
                    return;
                m_timer.Dispose();
                m_timer = null;
            }
        }

        /// <summary>The share of all processors the CPU time used over the wall time spent stands for, in percent (0 to 100).</summary>
        public static int ComputeUsage(TimeSpan cpuTime, TimeSpan wallTime, int processorCount)
        {
            if (wallTime <= TimeSpan.Zero || processorCount <= 0)
                return 0;
            var usage = 100.0 * cpuTime.TotalMilliseconds / (wallTime.TotalMilliseconds * processorCount);
            return (int)Math.Round(Math.Max(0, Math.Min(100, usage)));
        }

        private void OnTick(object state)
        {
            int usage;
            lock (m_lock)
            {
                if (m_timer == null)
                    return;
                TimeSpan cpuTime;
                DateTime now;
                Sample(out cpuTime, out now);
                usage = ComputeUsage(cpuTime - m_lastCpuTime, now - m_lastTime, Environment.ProcessorCount);
                m_lastCpuTime = cpuTime;
                m_lastTime = now;
            }
            CpuUsageCheck?.Invoke(this, new CpuUsageEventArgs(usage));
        }

        private static void Sample(out TimeSpan cpuTime, out DateTime time)
        {
            using (var process = Process.GetCurrentProcess())
                cpuTime = process.TotalProcessorTime;
            time = DateTime.UtcNow;
        }
    }
}
