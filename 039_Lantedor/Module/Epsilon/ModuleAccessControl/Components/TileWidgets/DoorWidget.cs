// The door tile widget that DoorWidgetBuilder creates (its view is not in the checkout), written from its builder in
// its plainest form: a code view showing the door the tile's content resolves to, with the door's unlock command.
using System.Windows;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Platform.Windows.Controls;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Tiles.Plugins.Dashboard;

namespace Lantedor.Epsilon.ModuleAccessControl.Components.TileWidgets
{
    /// <summary>The side panel widget of a tile showing a door, or an event of one: the door's name on its unlock button.</summary>
    public class DoorWidget : TileWidgetViewPlugin
    {
        private readonly WorkspaceCommandButton m_btnUnlock = new WorkspaceCommandButton();

        public DoorWidget()
        {
            Content = m_btnUnlock;
            Visibility = Visibility.Collapsed;
        }

        /// <summary>Gets the door the tile's content resolves to, or null.</summary>
        public IBODoor Door { get; private set; }

        public override void Initialize(Lantedor.Workspace.IWorkspace workspace)
        {
            base.Initialize(workspace);
            m_btnUnlock.Initialize(workspace, WorkspaceCommands.UnlockDoor);
        }

        protected override void OnDataChanged()
        {
            base.OnDataChanged();
            Door = DoorWidgetBuilder.FindAssociatedDoor(Proxy, Data);
            m_btnUnlock.Content = Door?.Name;
            Visibility = Door != null ? Visibility.Visible : Visibility.Collapsed;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                m_btnUnlock.Dispose();
            base.Dispose(disposing);
        }
    }
}
