// Written from its callers in 051: watches the statuses of the providers registered in an
// agent's health monitoring session and keeps the last one each raised.
using System;
using System.Collections.Generic;

namespace Lantedor.HealthMonitoring.Agent
{
    public sealed class HealthMonitorAgentObserver : IDisposable
    {
        private readonly List<IStatusProvider> m_providers = new List<IStatusProvider>();

        public HealthMonitorAgentObserver(Guid agentId)
        {
            m_providers.AddRange(HealthMonitoringSession.Open(agentId).Providers);
            foreach (var provider in m_providers)
            {
                provider.StatusRaised += OnStatusRaised;
            }
        }

        public event EventHandler<StatusRaisedEventArgs> StatusRaised;

        private void OnStatusRaised(object sender, StatusRaisedEventArgs e)
        {
            StatusRaised?.Invoke(sender, e);
        }

        public void Dispose()
        {
            foreach (var provider in m_providers)
            {
                provider.StatusRaised -= OnStatusRaised;
            }
            m_providers.Clear();
        }
    }
}
