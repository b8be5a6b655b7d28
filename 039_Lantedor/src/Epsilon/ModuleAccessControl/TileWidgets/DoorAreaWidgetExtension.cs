/*
 * Adds a door control to area tiles and puts the recursive unlock-schedule override commands, and
 * their cancel, under the "Area" group of the "Tile" command menu. The view is built lazily on
 * first access and is given the workspace stored by `Initialize`. For that reason `Initialize`
 * should run before `View` is first read.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.TileWidgets
{
    using System;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Synergis.Common.Interfaces.Area;
    using Lantedor.Workspace.Commands;
    using Lantedor.Workspace.Extensions;
    using System.Windows;

    public sealed class DoorAreaWidgetExtension : IAreaWidgetExtension
    {
        private DoorAreaWidgetExtensionView m_view;
        private IWorkspace m_workspace;

        public Guid Id
        {
            get
            {
                // Fixed identifier, so every instance reports the same id.
                return new Guid("{CF0F1E0E-5971-4193-8603-85C36EA64D69}");
            }
        }

        /// <summary>
        /// Constant priority of 20 for this extension.
        /// </summary>
        public int Priority { get { return 20; } }

        /// <summary>
        /// Gets the user control associated to the extension.
        /// </summary>
        /// <value>The view.</value>
        public UIElement View
        {
            get
            {
                // Built once and cached; if read before `Initialize`, the view is initialized with
                // a null workspace.
                if (this.m_view == null)
                {
                    this.m_view = new DoorAreaWidgetExtensionView();
                    this.m_view.Initialize(this.m_workspace);
                }

                return this.m_view;
            }
        }

        /// <summary>
        /// Initializes the specified application.
        /// </summary>
        /// <param name="workspace">Reference to the application</param>
        public void Initialize(IWorkspace workspace)
        {
            this.m_workspace = workspace;

            ICommandMenu tileMenu = this.m_workspace.CommandManager.Menus["Tile"];
            // If the workspace has no "Tile" menu, no commands are added and the rest of
            // initialization still applies.
            if (tileMenu != null)
            {
                tileMenu.AddCommand("Area", WorkspaceCommands.OverrideUnlockScheduleRecursive);
                tileMenu.AddCommand("Area", WorkspaceCommands.CancelOverrideUnlockScheduleRecursive);
            }
        }
    }
}
