// Written from its callers in 054 (the camera colour and motion detection pages): tabs of one setting by schedule,
// where schedules are added, removed and selected.
using System;
using System.Linq;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Platform.Windows.Controls
{
    public class ScheduleTabControl : TabControl, IDisposable
    {
        private IWorkspace m_workspace;

        public event EventHandler<EntityTabAddedEventArgs> ScheduleAdded;

        public event EventHandler<EntityTabRemovedEventArgs> ScheduleRemoved;

        public event EventHandler<TabSelectionChangedEventArgs> TabSelectionChanged;

        /// <summary>The schedule of the selected tab; empty when none is selected.</summary>
        public Guid SelectedEntity => (SelectedItem as ConfigurationTabItem)?.EntityGuid ?? Guid.Empty;

        /// <summary>Gives the control the workspace its tabs are named from.</summary>
        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        public void AddSchedule(IBOSchedule schedule)
        {
            if (schedule != null)
                AddSchedule(schedule.EntityGuid);
        }

        /// <summary>Adds a tab for the schedule (named after it) unless it has one.</summary>
        public void AddSchedule(Guid schedule)
        {
            if (Tab(schedule) != null)
                return;
            var entity = m_workspace?.Proxy?.EntityManager.GetEntity<IBOEntity>(schedule);
            Items.Add(new ConfigurationTabItem(schedule) { Header = entity?.Name ?? schedule.ToString() });
            OnScheduleAdded(new EntityTabAddedEventArgs(schedule));
        }

        public void RemoveSchedule(Guid schedule)
        {
            var tab = Tab(schedule);
            if (tab == null)
                return;
            Items.Remove(tab);
            OnScheduleRemoved(new EntityTabRemovedEventArgs(schedule));
        }

        public void SelectEntity(Guid schedule)
        {
            var tab = Tab(schedule);
            if (tab != null)
                SelectedItem = tab;
        }

        /// <summary>Removes every tab, without telling the page (the page rebuilds them).</summary>
        public void Clear()
        {
            Items.Clear();
        }

        public void Dispose()
        {
            Items.Clear();
            m_workspace = null;
        }

        private ConfigurationTabItem Tab(Guid schedule)
        {
            return Items.OfType<ConfigurationTabItem>().FirstOrDefault(t => t.EntityGuid == schedule);
        }

        protected virtual void OnScheduleAdded(EntityTabAddedEventArgs e) => ScheduleAdded?.Invoke(this, e);

        protected virtual void OnScheduleRemoved(EntityTabRemovedEventArgs e) => ScheduleRemoved?.Invoke(this, e);

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            TabSelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs(SelectedItem as ConfigurationTabItem));
        }
    }
}
