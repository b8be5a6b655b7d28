// Written from its callers in 039 (the door and area tiles' and the system status page's override of the unlock
// schedule): the dialog in which the operator picks the override action and the unlock (or lock) period; the
// callers read the action and the override and write it on the doors or the area themselves.
using System;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.AccessManager;
using Lantedor.Synergis.Common.XmlBusinessObjects.Access;

namespace Lantedor.AccessControl.Windows.Controls.Doors
{
    public class OverrideScheduleDlg : WorkspaceWindow
    {
        private readonly ComboBox m_action = new ComboBox { ItemsSource = Enum.GetValues(typeof(OverrideDoorUserAction)), SelectedIndex = 0 };
        private readonly CheckBox m_unlock = new CheckBox { Content = "Unlock", IsChecked = true };
        private readonly DatePicker m_start = new DatePicker { SelectedDate = DateTime.Now };
        private readonly DatePicker m_end = new DatePicker { SelectedDate = DateTime.Now.AddHours(1) };

        public OverrideScheduleDlg()
        {
            var ok = new Button { Content = "OK", IsDefault = true };
            ok.Click += (sender, e) => { if (Accept()) DialogResult = true; };
            var cancel = new Button { Content = "Cancel", IsCancel = true };
            var panel = new StackPanel();
            foreach (UIElement element in new UIElement[] { m_action, m_unlock, m_start, m_end, ok, cancel })
                panel.Children.Add(element);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>The action the operator picked.</summary>
        public OverrideDoorUserAction DoorAction { get; private set; }

        /// <summary>The override (times in UTC) the operator gave; null until OK.</summary>
        public IDoorAutoUnlockOverride DoorAutoUnlockOverride { get; private set; }

        /// <summary>Takes the choice; false (the dialog stays open) when the period is empty.</summary>
        private bool Accept()
        {
            var start = (m_start.SelectedDate ?? DateTime.Now).ToUniversalTime();
            var end = (m_end.SelectedDate ?? DateTime.Now).ToUniversalTime();
            if (end <= start)
                return false;
            DoorAction = (OverrideDoorUserAction)m_action.SelectedItem;
            DoorAutoUnlockOverride = new XmlDoorAutoUnlockOverride { IsUnlocking = m_unlock.IsChecked == true, StartTime = start, EndTime = end };
            return true;
        }
    }
}
