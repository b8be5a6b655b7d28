// Written from its callers in 043 (the area content, the area command handler and the system-status arm action):
// the arming choices offered for an area, the one the user accepts read back from the dialog.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Module.Controls;
using Lantedor.Platform.Windows.Controls;

namespace Lantedor.IntrusionDetection.Windows.Controls.IntrusionArea
{
    /// <summary>Asks how to arm an area among its valid armings; ArmingData is the one chosen once the dialog is accepted.</summary>
    public class ArmIntrusionAreaDialog : WorkspaceWindow
    {
        private readonly ArmIntrusionAreaControl m_control = new ArmIntrusionAreaControl();

        public ArmIntrusionAreaDialog()
        {
            var arm = new Button { Content = "Arm", IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right };
            arm.Click += OnArmClicked;
            var panel = new DockPanel();
            DockPanel.SetDock(arm, Dock.Bottom);
            panel.Children.Add(arm);
            panel.Children.Add(m_control);
            Content = panel;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        /// <summary>The arming chosen; null until the dialog is accepted.</summary>
        public ArmingData ArmingData { get; private set; }

        public void Initialize(IWorkspace workspace, IList<ArmingData> validArmings, bool isNormalArmHidden)
        {
            Initialize(workspace);
            m_control.SetValidArmingDatas(validArmings, isNormalArmHidden);
        }

        private void OnArmClicked(object sender, RoutedEventArgs e)
        {
            m_control.UpdateArmingData();
            ArmingData = m_control.ArmingData;
            DialogResult = true;
        }
    }
}
