using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Lantedor.AccessControl.Tools;
using Lantedor.Diagnostics.Logging;
using Unity;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>
    /// Watches how long work waits in the role's thread pools: every period it queues an empty
    /// item in each pool the container holds and logs a warning when the item waited longer than
    /// the limit.
    /// </summary>
    public class ThreadPoolQueuingDelayMonitoringService : IDisposable
    {
        public static readonly TimeSpan Period = TimeSpan.FromSeconds(10);
        public static readonly TimeSpan Limit = TimeSpan.FromSeconds(5);

        private readonly IUnityContainer m_container;
        private readonly ILogger m_logger = GlobalLogManager.GetClassLogger(typeof(ThreadPoolQueuingDelayMonitoringService));
        private Timer m_timer;

        public ThreadPoolQueuingDelayMonitoringService(IUnityContainer container)
        {
            m_container = container;
        }

        public void Start()
        {
            m_timer = new Timer(_ => Probe(), null, Period, Period);
        }

        private void Probe()
        {
            foreach (var registration in m_container.Registrations.Where(r => r.RegisteredType == typeof(IThreadPool)).ToList())
            {
                var pool = (IThreadPool)m_container.Resolve(typeof(IThreadPool), registration.Name);
                var name = registration.Name ?? "default";
                var waited = Stopwatch.StartNew();
                pool.QueueWorkItem(() =>
                {
                    if (waited.Elapsed > Limit)
                        m_logger.TraceWarning("Work waited {0} ms in thread pool {1}", waited.ElapsedMilliseconds, name);
                });
            }
        }

        public void Dispose()
        {
            m_timer?.Dispose();
        }
    }
}
