using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Media;

namespace Lantedor.VideoSurveillance.Module.Commands
{
    /// <summary>
    /// Edit bookmark command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.GroupsManager)]
    public class EditBookmarkCommand : WorkspaceCommand
    {
        /// <summary>
        /// Get the command group.
        /// </summary>
        public override ICommandInfoGroup Group
        {
            // Placed with the camera commands.
            get { return WorkspaceCommandGroups.Cameras; }
        }

        /// <summary>
        /// Gets the command square icon.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.LargeImage.Bookmark);
            }
        }

        /// <summary>
        /// Gets the shape geometry.
        /// </summary>
        public override System.Windows.Media.Geometry ShapeGeometry
        {
            get
            {
                return Platform.Resources.ShapeProvider.GetGeometry(Images.Shape.Bookmark);
            }
        }

        /// <summary>
        /// Gets the command internal ID.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.EditBookmark; }
        }

        /// <summary>
        /// Gets the command name.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(1577); }
        }

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope
        {
            // Offered in both the context menu and the ribbon; no execution logic is defined here,
            // so behaviour comes from the base command.
            get { return CommandScope.ContextMenu | CommandScope.Ribbon; }
        }

        /// <summary>
        /// Command constructor.
        /// </summary>
        public EditBookmarkCommand(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
