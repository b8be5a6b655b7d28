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

        /// <summary>Whether the session's id is an entity's (false for a session of its own, such as a role's units).</summary>
        public bool SessionIdIsEntity { get; set; } = true;

        /// <summary>Where the session's statuses go: its server, the kind of source and the source itself.</summary>
        public Guid ServerGuid { get; private set; }
        public Lantedor.Synergis.Common.Enumerations.EventSourceType SourceType { get; private set; }
        public EventSourceInformation Source { get; private set; }

        /// <summary>Sets where the session's statuses are reported (the session of sessionId on that server).</summary>
        public void ApplyPolicy(Guid sessionId, Guid serverGuid, Lantedor.Synergis.Common.Enumerations.EventSourceType sourceType,
            Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy directoryProxy, Lantedor.ServiceModel.ServicePortal servicePortal, EventSourceInformation source)
        {
            ServerGuid = serverGuid;
            SourceType = sourceType;
            Source = source;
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

        private readonly List<Providers.IHealthStatusProvider> m_healthProviders = new List<Providers.IHealthStatusProvider>();

        /// <summary>The client process's own session (054's video viewers join it while they show video).</summary>
        public static HealthMonitoringSession SingleInstance => Open(Guid.Empty);

        public void Register(Providers.IHealthStatusProvider provider)
        {
            lock (m_healthProviders)
            {
                if (provider != null && !m_healthProviders.Contains(provider))
                {
                    m_healthProviders.Add(provider);
                }
            }
        }

        public void Unregister(Providers.IHealthStatusProvider provider)
        {
            lock (m_healthProviders)
            {
                m_healthProviders.Remove(provider);
            }
        }
    }
}
