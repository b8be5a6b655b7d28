using System;
using Lantedor.AccessControl.DirectoryProxyBridge;
using Lantedor.AccessControl.DirectoryProxyBridge.Interfaces;
using Lantedor.AccessControl.Reporting;
using Lantedor.ServiceModel;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>The role's piece that the first commit names and does not hold: its watches, its specific XML and the reporting subsystem's news.</summary>
    public partial class AccessManagerRole
    {
        /// <summary>How long the main Directory connection may go without being kept alive.</summary>
        private const int MainProxyWatchTimeoutMs = 5 * 60 * 1000;

        private ResponsivenessWatcher m_responsivenessWatcher;
        private IMainProxyWatch m_mainProxyWatch;

        public ResponsivenessWatcher ResponsivenessWatcher => m_responsivenessWatcher ?? (m_responsivenessWatcher = new ResponsivenessWatcher());

        public IMainProxyWatch MainProxyWatch => m_mainProxyWatch ?? (m_mainProxyWatch = new MainProxyWatch(ResponsivenessWatcher, MainProxyWatchTimeoutMs));

        /// <summary>The role's specific XML as the Directory holds it now; empty when the role is not found.</summary>
        private string GetSpecificData()
        {
            return SharedProxy.EntityManager.GetEntity<IBORole>(RoleEntityGuid)?.SpecificXml ?? string.Empty;
        }

        /// <summary>Turns the reporting subsystem's news into the role service's commands.</summary>
        private void OnReportingSubsystemEvent(ReportingSubsystemEvent reportingEvent)
        {
            switch (reportingEvent)
            {
                case ReportingSubsystemEvent.Up up:
                    Service.Post(new RoleCommand.ReportingSubsystemIsUp { ConnectionString = up.ConnectionString, ReportingSubsystem = up.Writer, CoordinationService = up.Coordination });
                    break;
                case ReportingSubsystemEvent.Down _:
                    Service.Post(new RoleCommand.ReportingSubsystemIsDown());
                    break;
                case ReportingSubsystemEvent.Health health:
                    Service.Post(new RoleCommand.ReportingSubsystemReportedHealth { State = health.State });
                    break;
            }
        }
    }
}
