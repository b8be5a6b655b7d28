// Written from its caller in 039 (the override-unlock-schedule command): the dialog in which the operator overrides a
// door's unlock schedule, unlocking (or locking) it from a start to an end time; OK writes the override on the door.
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.XmlBusinessObjects.Access;

namespace Lantedor.AccessControl.Windows.Controls.Doors
{
    public class OverrideDoorDlg : WorkspaceWindow
    {
        private readonly RadioButton m_unlock = new RadioButton { Content = "Unlock", IsChecked = true };
        private readonly RadioButton m_lock = new RadioButton { Content = "Lock" };
        private readonly DatePicker m_start = new DatePicker();
        private readonly DatePicker m_end = new DatePicker();
        private Guid m_door;

        public OverrideDoorDlg()
        {
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) => { if (Apply()) DialogResult = true; };
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            var panel = new StackPanel();
            foreach (UIElement element in new UIElement[] { m_unlock, m_lock, m_start, m_end, ok, cancel })
                panel.Children.Add(element);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public void Initialize(IWorkspace workspace, Guid door)
        {
            Initialize(workspace);
            m_door = door;
            var now = DateTime.Now;
            m_start.SelectedDate = now;
            m_end.SelectedDate = now.AddHours(1);
        }

        /// <summary>Writes the override (times in UTC) on the door; false when the door is gone or the period is empty.</summary>
        private bool Apply()
        {
            var door = Proxy == null ? null : Proxy.EntityManager.GetEntity<IBODoor>(m_door);
            var start = (m_start.SelectedDate ?? DateTime.Now).ToUniversalTime();
            var end = (m_end.SelectedDate ?? DateTime.Now).ToUniversalTime();
            if (door == null || end <= start)
                return false;
            door.AutoUnlockOverride = new XmlDoorAutoUnlockOverride { IsUnlocking = m_unlock.IsChecked == true, StartTime = start, EndTime = end };
            return Proxy.EntityManager.UpdateDS();
        }
    }
}
