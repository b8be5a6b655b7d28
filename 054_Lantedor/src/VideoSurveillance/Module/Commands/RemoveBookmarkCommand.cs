using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Input;
using System.Windows.Media;

namespace Lantedor.VideoSurveillance.Module.Commands
{
    /// <summary>
    /// Remove a bookmark for a specific camera at a specific time.
    /// </summary>
    [SupportedApplicationType(ApplicationType.GroupsManager)]
    public class RemoveBookmarkCommand : WorkspaceCommand
    {
        /// <summary>
        /// Get the command group.
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Cameras; }
        }

        /// <summary>
        /// Gets the command square icon.
        /// </summary>
        public override ImageSource Icon
        {
            get
            {
                return ImageProvider.GetImageSource(Images.SmallImage.Delete);
            }
        }

        /// <summary>
        /// Gets the shape geometry.
        /// </summary>
        public override System.Windows.Media.Geometry ShapeGeometry
        {
            get
            {
                return Platform.Resources.ShapeProvider.GetGeometry(Images.Shape.Delete);
            }
        }

        /// <summary>
        /// Gets the command internal ID.
        /// </summary>
        public override Guid Id
        {
            // The ID links this command to the handler that actually removes the bookmark.
            get { return WorkspaceCommands.RemoveBookmark; }
        }

        /// <summary>
        /// Gets the command name.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(3479); }
        }

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope
        {
            get { return CommandScope.ContextMenu | CommandScope.Ribbon; }
        }

        /// <summary>
        /// Command constructor.
        /// </summary>
        public RemoveBookmarkCommand(IWorkspace workspace)
            : base(workspace)
        {
            // The Delete key triggers removal; this gesture is active wherever the workspace
            // routes shortcuts, even though the scope lists only the context menu and ribbon.
            InputGestures.Add(new KeyGesture(Key.Delete));
        }
    }
}
