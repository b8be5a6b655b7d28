// Written from its callers in 051: the status providers registered under an agent's id. A
// session opened twice with one id is the same session.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantedor.HealthMonitoring
{
    public sealed class HealthMonitoringSession
    {
        private static readonly Dictionary<Guid, HealthMonitoringSession> s_sessions = new Dictionary<Guid, HealthMonitoringSession>();
        private readonly List<IStatusProvider> m_providers = new List<IStatusProvider>();

        private HealthMonitoringSession(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; }

        public static HealthMonitoringSession Open(Guid id)
        {
            lock (s_sessions)
            {
                if (!s_sessions.TryGetValue(id, out var session))
                {
                    s_sessions.Add(id, session = new HealthMonitoringSession(id));
                }
                return session;
            }
        }

        public IReadOnlyList<IStatusProvider> Providers
        {
            get { lock (m_providers) return m_providers.ToList(); }
        }

        public void Register(IStatusProvider provider)
        {
            lock (m_providers)
            {
                if (provider != null && !m_providers.Contains(provider))
                {
                    m_providers.Add(provider);
                }
            }
        }

        public void Unregister(IStatusProvider provider)
        {
            lock (m_providers)
            {
                m_providers.Remove(provider);
            }
        }
    }
}
