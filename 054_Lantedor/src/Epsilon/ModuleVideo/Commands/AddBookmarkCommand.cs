/*
 * Adds a bookmark to a single camera and is bound to the B key. In a local context both Evaluate
 * and Execute defer to the WorkspaceCommand base. Otherwise the command is always enabled; when
 * the context names a positive entity, Execute resolves it as a camera, asks for a message and
 * time in BookmarkDlg, and saves the bookmark only on confirmation. The command manager is
 * captured once in the constructor, so it must already exist when the command is built.
 */
using System;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Resources;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Windows.Data.Input;
using Lantedor.VideoSurveillance.Windows.Controls.Bookmarks;
using Lantedor.Workspace;
using IWorkspace = Lantedor.Epsilon.Common.Interfaces.Workspace.IWorkspace;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// Represents the add a bookmark command.
    /// </summary>
    public sealed class AddBookmarkCommand : WorkspaceCommand
    {
        /// <summary>
        /// These fields are copied from the base Workspace at construction, and Evaluate and
        /// Execute read them without null checks.
        /// </summary>
        private readonly ICommandManager        m_commandManager;
        private readonly IWorkspace             m_workspace;
        //-----------------------------------------------------------------------------------
        #region Properties

        public override ICommandInfoGroup Group
        {
            get
            {
                return WorkspaceCommandGroups.Cameras;
            }
        }

        public override System.Windows.Media.ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.AddBookmark);
            }
        }

        public override System.Windows.Media.Geometry ShapeGeometry
        {
            get
            {
                return ShapeProvider.GetGeometry(Images.Shape.AddBookmark1);
            }
        }

        public override Guid Id
        {
            get
            {
                return WorkspaceCommands.AddBookmark;
            }
        }

        public override string Name
        {
            get
            {
                return TLanguage.GetString(1256);  // Add bookmark
            }
        }

        public override int Priority
        {
            get
            {
                return 2;
            }
        }

        public override CommandScope Scope
        {
            get
            {
                return CommandScope.Entity | CommandScope.Local;
            }
        }
        #endregion

        //-----------------------------------------------------------------------------------
        #region Constructor

        public AddBookmarkCommand(IWorkspace workspace)
            : base(workspace)
        {
            // A single B key press runs this command, distinct from the Ctrl+Shift+B gesture of
            // AddBookmarkAllCommand.
            InputGestures.Add(new SingleKeyGesture(System.Windows.Input.Key.B));
            m_workspace = Workspace;
            m_commandManager = Workspace.CommandManager;
        }

        #endregion

        //-----------------------------------------------------------------------------------
        #region Public methods

        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // ARGUMENTS VALIDATION
            if (m_commandManager.Context.IsLocal)
            {
                base.Evaluate(args);
            }
            else 
            {
                // In a non-local context the command is enabled and handled without looking at the
                // entity; Execute checks the entity instead.
                args.CanExecute = true;
                args.Handled = true;
            }
        }

        public override void Execute(ExecuteCommandEventArgs args)
        {
            if (m_commandManager.Context.IsLocal)
            {
                base.Execute(args);
            }
            else if (m_commandManager.Context.Entity > 0)
            {
                // This branch runs only when Context.Entity is greater than zero, so zero or a
                // negative value leaves Execute doing nothing. A null lookup result ends execution
                // without showing a dialog.
                var camera = m_workspace.Proxy.EntityManager.GetEntity<Synergis.Common.Interfaces.DatastoreProxy.Entities.IBOCamera>(m_commandManager.Context.Entity, Synergis.Common.Enumerations.EntityType.Camera, true);

                if (camera == null)
                {
                    return;
                }
                using (var bookmarkDlg = new BookmarkDlg())
                {
                    // The dialog is initialized with the camera's guid rather than a list of
                    // tiles, and the bookmark time is then read back from the dialog.
                    bookmarkDlg.Initialize(m_workspace, camera.EntityGuid);
                    bookmarkDlg.Owner = Workspace.ActiveMonitor.Window;
                    bool? result = bookmarkDlg.ShowDialog();
                    if (result == true)
                    {
                        // The third argument is false, the same value AddBookmarkAllCommand passes
                        // for live tiles.
                        camera.AddBookmark(bookmarkDlg.Message, bookmarkDlg.Time, false);
                    }
                }
            }
        }
        #endregion
    }
}
