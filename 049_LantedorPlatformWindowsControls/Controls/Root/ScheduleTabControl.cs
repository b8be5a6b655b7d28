// Written from its callers in 054 (the camera colour and motion detection pages): tabs of one setting by schedule,
// where schedules are added, removed and selected.
using System;
using System.Windows.Controls;

namespace Lantedor.Platform.Windows.Controls
{
    public class ScheduleTabControl : TabControl
    {
        public event EventHandler<EntityTabAddedEventArgs> ScheduleAdded;

        public event EventHandler<EntityTabRemovedEventArgs> ScheduleRemoved;

        public event EventHandler<TabSelectionChangedEventArgs> TabSelectionChanged;

        protected virtual void OnScheduleAdded(EntityTabAddedEventArgs e) => ScheduleAdded?.Invoke(this, e);

        protected virtual void OnScheduleRemoved(EntityTabRemovedEventArgs e) => ScheduleRemoved?.Invoke(this, e);

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            TabSelectionChanged?.Invoke(this, new TabSelectionChangedEventArgs());
        }
    }
}
