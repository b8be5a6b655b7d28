/*
 * Context menu for a page list item that connects a fixed group of task and page menu items to
 * whichever IWorkspace is assigned through the Workspace dependency property. Assigning Workspace
 * goes through the static change callback to OnWorkspaceChanged, which passes that workspace to
 * each menu item's Initialize. When the menu opens, the workspace's command manager is asked to
 * invalidate the task commands. Dispose releases the menu items and nulls the fields.
 */
namespace Lantedor.Platform.Windows.Controls.Taskbar
{
    using System;
    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Workspace;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for  PageListItemContextMenu.xaml
    /// </summary>
    public partial class PageListItemContextMenu : IDisposable
    {
        /// <summary>Workspace Property</summary>
        public static readonly DependencyProperty WorkspaceProperty =
            DependencyProperty.Register(
                "Workspace",
                typeof(IWorkspace),
                typeof(PageListItemContextMenu),
                new PropertyMetadata(null, OnPropertyWorkspaceChanged));

        /// <summary>
        /// Property for the current workspace.
        /// </summary>
        public IWorkspace Workspace
        {
            get { return (IWorkspace)GetValue(WorkspaceProperty); }
            set { SetValue(WorkspaceProperty, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PageListItemContextMenu()
        {
            InitializeComponent();
            // The style comes from application resources keyed by the ContextMenu type; if no such
            // resource exists, the "as" cast yields null and the control keeps its default look.
            Style = Application.Current.Resources[typeof(ContextMenu)] as Style;
        }

        #region IDisposable support
        /// <summary>
        /// Disposes the object
        /// </summary>
        public void Dispose()
        {
            // Only m_saveTaskAsMenuItem is tested as the marker that disposal has not yet run;
            // once the block below nulls every field, a second Dispose call does nothing.
            if (m_saveTaskAsMenuItem != null)
            {
                m_saveTaskMenuItem.Dispose();
                m_saveTaskAsMenuItem.Dispose();
                m_saveAllPagesMenuItem.Dispose();
                m_reloadTaskMenuItem.Dispose();
                m_sendTaskMenuItem.Dispose();
                m_sortPagesMenuItem.Dispose();
                m_deleteTaskMenuItem.Dispose();
                m_addTaskToFavoritesMenuItem.Dispose();
                m_removeTaskFromFavoritesMenuItem.Dispose();
                m_renameTaskMenuItem.Dispose();
                m_deleteAllTasksMenuItem.Dispose();
                m_deleteAllOtherTasksMenuItem.Dispose();

                // Clearing the references after disposing them is what makes the guard above fail
                // on later calls.
                m_saveTaskMenuItem = null;
                m_saveTaskAsMenuItem = null;
                m_saveAllPagesMenuItem = null;
                m_reloadTaskMenuItem = null;
                m_sendTaskMenuItem = null;
                m_sortPagesMenuItem = null;
                m_deleteTaskMenuItem = null;
                m_addTaskToFavoritesMenuItem = null;
                m_removeTaskFromFavoritesMenuItem = null;
                m_renameTaskMenuItem = null;
                m_deleteAllTasksMenuItem = null;
                m_deleteAllOtherTasksMenuItem = null;
            }
        }
        #endregion

        #region Workspace Property

        private static void OnPropertyWorkspaceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback must be static for PropertyMetadata, so the pattern match recovers the
            // instance and forwards to its handler; other DependencyObject types are ignored.
            if (d is PageListItemContextMenu control)
            {
                control.OnWorkspaceChanged();
            }
        }

        private void OnContextMenuOpened(object sender, RoutedEventArgs e)
        {
            // A missing workspace or command manager skips the invalidation entirely, so opening
            // the menu before a workspace is assigned does nothing.
            if (Workspace != null && Workspace.CommandManager != null)
            {
                // Each command is invalidated with a null parameter every time the menu opens,
                // just before its items are shown.
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.AddTaskToFavorites, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.RemoveTaskFromFavorites, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.RenameTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SaveTaskAs, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.ReloadTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.SendTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DeleteTask, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DeleteAllTasks, null);
                Workspace.CommandManager.InvalidateCommand(WorkspaceCommands.DeleteAllOtherTasks, null);
            }
        }

        private void OnWorkspaceChanged()
        {
            // Setting Workspace to null skips initialization, so the items stay initialized with
            // whatever workspace was assigned before.
            if(Workspace != null)
            {
                // Every item receives the same workspace instance; assigning a different workspace
                // calls Initialize again on each item.
                m_saveTaskMenuItem.Initialize(Workspace);
                m_saveTaskAsMenuItem.Initialize(Workspace);
                m_reloadTaskMenuItem.Initialize(Workspace);
                m_sendTaskMenuItem.Initialize(Workspace);
                m_saveAllPagesMenuItem.Initialize(Workspace);
                m_sortPagesMenuItem.Initialize(Workspace);
                m_deleteTaskMenuItem.Initialize(Workspace);
                m_addTaskToFavoritesMenuItem.Initialize(Workspace);
                m_removeTaskFromFavoritesMenuItem.Initialize(Workspace);
                m_renameTaskMenuItem.Initialize(Workspace);
                m_deleteAllTasksMenuItem.Initialize(Workspace);
                m_deleteAllOtherTasksMenuItem.Initialize(Workspace);
            }
        }
        #endregion
    }
}
