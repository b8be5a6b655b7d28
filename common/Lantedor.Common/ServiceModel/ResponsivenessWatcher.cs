// Written from its callers in 051: named watches that must be kept alive within their timeout;
// a watch not kept alive in time is reported once (and removed) through UnresponsivenessDetected.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Lantedor.ServiceModel
{
    public sealed class ResponsivenessWatcher : IResponsivenessWatcher, IDisposable
    {
        private readonly Dictionary<string, Tuple<int, DateTime>> m_watches = new Dictionary<string, Tuple<int, DateTime>>();
        private readonly Timer m_timer;

        public ResponsivenessWatcher(int checkPeriodMs = 1000)
        {
            m_timer = new Timer(_ => Check(DateTime.UtcNow), null, checkPeriodMs, checkPeriodMs);
        }

        public event EventHandler<ResponsivenessDetectionEventArgs> UnresponsivenessDetected;

        public void AddWatch(string name, int timeoutMs)
        {
            lock (m_watches)
            {
                m_watches[name] = Tuple.Create(timeoutMs, DateTime.UtcNow);
            }
        }

        public void RemoveWatch(string name)
        {
            lock (m_watches)
            {
                m_watches.Remove(name);
            }
        }

        public void KeepAlive(string name)
        {
            lock (m_watches)
            {
                if (m_watches.TryGetValue(name, out var watch))
                {
                    m_watches[name] = Tuple.Create(watch.Item1, DateTime.UtcNow);
                }
            }
        }

        /// <summary>Reports (and removes) each watch whose last keep-alive is older than its timeout at that time.</summary>
        public void Check(DateTime nowUtc)
        {
            List<KeyValuePair<string, Tuple<int, DateTime>>> late;
            lock (m_watches)
            {
                late = m_watches.Where(w => (nowUtc - w.Value.Item2).TotalMilliseconds > w.Value.Item1).ToList();
                foreach (var w in late)
                {
                    m_watches.Remove(w.Key);
                }
            }
            foreach (var w in late)
            {
                UnresponsivenessDetected?.Invoke(this, new ResponsivenessDetectionEventArgs(w.Key, w.Value.Item1));
            }
        }

        public void Dispose()
        {
            m_timer.Dispose();
        }
    }
}
