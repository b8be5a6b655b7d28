// Written from its callers (MapHost, the map items): what a monitoring map shows of the events: the
// entities whose events it follows and the notifications of the active alarms.
using System;
using System.Collections.Generic;
using Lantedor.Epsilon.Common.Interfaces.Alarms;

namespace Lantedor.Platform.Interfaces.Maps
{
    public interface IMapMonitoring : IDisposable
    {
        IMapHost Host { get; set; }

        /// <summary>Whether the entities gathered in clusters are followed too.</summary>
        bool MonitorClusteredEntities { get; set; }

        IEnumerable<AlarmItem> ActiveAlarms { get; }

        /// <summary>The entities whose events the map follows.</summary>
        ICollection<Guid> EntityMonitorFilter { get; }

        void Initialize(Lantedor.Workspace.IWorkspace workspace);

        void UpdateEntityMonitorFilter();

        void ClearEntityMonitorFilter();

        void UpdateAlarmsNotifications();
    }
}
