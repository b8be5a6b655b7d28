// Written from its caller (MapHost, which creates it): follows the events of the entities shown on the
// map (those gathered in clusters only when asked) and shows a notification on the views of the
// active alarms.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.Common.Interfaces.Alarms;
using Lantedor.Platform.Interfaces.Maps;
using Lantedor.Platform.Maps.Items;

namespace Lantedor.Platform.Maps.Monitoring
{
    public sealed class MapMonitoring : IMapMonitoring
    {
        private readonly HashSet<Guid> m_filter = new HashSet<Guid>();
        private Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace m_workspace;

        public IMapHost Host { get; set; }

        public bool MonitorClusteredEntities { get; set; }

        public IEnumerable<AlarmItem> ActiveAlarms => m_workspace?.Services.Get<IAlarmService>()?.ActiveAlarms ?? Enumerable.Empty<AlarmItem>();

        public ICollection<Guid> EntityMonitorFilter => m_filter;

        public void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            m_workspace = workspace as Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
        }

        /// <summary>Follows the entities of the host's views, and of the clusters' items when clustered entities are followed.</summary>
        public void UpdateEntityMonitorFilter()
        {
            m_filter.Clear();
            if (Host == null)
            {
                return;
            }
            foreach (IMapObjectView view in Host.GetViews())
            {
                var identity = view as IIdentityItem;
                if (identity != null && identity.EntityId != Guid.Empty)
                {
                    m_filter.Add(identity.EntityId);
                }
                var cluster = view as Cluster;
                if (cluster != null && MonitorClusteredEntities)
                {
                    foreach (IMapObject item in cluster.Items.Where(i => i.Link.HasValue))
                    {
                        m_filter.Add(item.Link.Value);
                    }
                }
            }
        }

        public void ClearEntityMonitorFilter()
        {
            m_filter.Clear();
        }

        /// <summary>Shows a notification on each view standing for an active alarm.</summary>
        public void UpdateAlarmsNotifications()
        {
            if (Host == null || !Host.IsMonitoring)
            {
                return;
            }
            var alarms = new HashSet<Guid>(ActiveAlarms.Select(a => a.UniqueId));
            foreach (IMapObjectView view in Host.GetViews())
            {
                var identity = view as IIdentityItem;
                if (identity != null && alarms.Contains(identity.EntityId))
                {
                    Host.DisplayNotification(view, identity.EntityId);
                }
            }
        }

        public void Dispose()
        {
            m_filter.Clear();
            Host = null;
            m_workspace = null;
        }
    }
}
