/*
 * Shows a door button on an area tile that opens a menu with the override-unlock-schedule command
 * and its cancel. Each time the menu opens, both buttons are enabled or disabled from the current
 * user's auto-unlock-override privilege. The command bindings and the privilege check both depend
 * on `Initialize` having supplied the workspace.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.TileWidgets
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Platform.Common.Core;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Enumerations;

    public partial class DoorAreaWidgetExtensionView : UserControl
    {
        private IWorkspace m_workspace;

        /// <summary>
        /// Initializes a new instance of the <see cref="DoorAreaWidgetExtensionView"/> class.
        /// </summary>
        public DoorAreaWidgetExtensionView()
        {
            this.InitializeComponent();

            // Lets bindings inside the menu resolve against this control.
            this.m_menuDoor.DataContext = this;

            this.m_imgDoor.Source = EntityImage.RenderRecursiveImage((BitmapSource)ImageProvider.GetImageSource(Images.SmallImage.Door));
        }

        private void OnButtonDoorClick(object sender, RoutedEventArgs e)
        {
            // Privileges are read again on every click, so a change in rights shows the next time
            // the menu opens.
            this.ValidatePrivileges();
            this.m_menuDoor.PlacementTarget = sender as System.Windows.UIElement;
            this.m_menuDoor.Placement = System.Windows.Controls.Primitives.PlacementMode.Top;
            this.m_menuDoor.IsOpen = true;
        }

        /// <summary>
        /// Binds each menu button to its recursive unlock-schedule command before storing the
        /// workspace used by `ValidatePrivileges`.
        /// </summary>
        public void Initialize(IWorkspace workspace)
        {
            this.m_btnOverrideUnlockSchedule.Initialize(workspace, WorkspaceCommands.OverrideUnlockScheduleRecursive);
            this.m_btnRemoveOverrideUnlockSchedule.Initialize(workspace, WorkspaceCommands.CancelOverrideUnlockScheduleRecursive);

            this.m_workspace = workspace;
        }

        private void ValidatePrivileges()
        {
            // Before `Initialize` the check is skipped and both buttons keep their current enabled
            // state.
            if (this.m_workspace != null)
            {
                var isPrivilegeGranted = this.m_workspace.Proxy.SecurityManager.IsPrivilegeGranted(Privilege.AutoUnlockOverride);

                // A single privilege decides both buttons, so they are always enabled or disabled
                // together.
                m_btnOverrideUnlockSchedule.IsEnabled = m_btnRemoveOverrideUnlockSchedule.IsEnabled = isPrivilegeGranted;
            }
        }
    }
}
