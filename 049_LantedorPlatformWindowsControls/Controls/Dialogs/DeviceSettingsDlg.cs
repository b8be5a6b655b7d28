// Written from its caller in 043 (the peripherals page opens it for a device that is neither an intrusion input
// nor output).
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Platform.Windows.Controls.Dialogs
{
    /// <summary>The settings dialog of any other device: its name and description.</summary>
    public class DeviceSettingsDlg : DeviceWorkspaceWindow
    {
        private readonly TextBox m_name = new TextBox();
        private readonly TextBox m_description = new TextBox();

        public DeviceSettingsDlg(IWorkspace workspace)
            : base(workspace)
        {
            var close = new Button { Content = "Close", HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += OnButtonCloseClicked;
            var panel = new StackPanel();
            panel.Children.Add(m_name);
            panel.Children.Add(m_description);
            panel.Children.Add(close);
            Content = panel;
            m_name.TextChanged += (sender, e) => HasChanges |= !IsLoading;
            m_description.TextChanged += (sender, e) => HasChanges |= !IsLoading;
        }

        public override void SaveData()
        {
            if (Device != null)
            {
                Device.Name = m_name.Text;
                Device.Description = m_description.Text;
            }
            base.SaveData();
        }

        protected override void RefreshData()
        {
            m_name.Text = Device?.Name ?? string.Empty;
            m_description.Text = Device?.Description ?? string.Empty;
        }
    }
}
