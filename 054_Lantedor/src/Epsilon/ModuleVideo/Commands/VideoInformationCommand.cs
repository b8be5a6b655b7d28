using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Resources;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Commands
{
    /// <summary>
    /// The video information command class
    /// </summary>
    [SupportedApplicationType(new[] { ApplicationType.Epsilon })]
    public sealed class VideoInformationCommand : WorkspaceCommand
    {
        #region Properties

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Cameras; }
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Camera); }
        }

        /// <summary>
        /// Gets the shape geometry.
        /// </summary>
        public override Geometry ShapeGeometry
        {
            get { return ShapeProvider.GetGeometry(Images.Shape.VideoTile); }
        }

        /// <summary>
        /// Gets the unique identifier of the command.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.VideoInformation; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(6735); }
        }

        /// <summary>
        /// Gets an integer representing the command priority over other with similar name
        /// </summary>
        public override int Priority
        {
            get { return 5; }
        }

        /// <summary>
        /// Gets the scope.
        /// </summary>
        public override CommandScope Scope
        {
            get { return CommandScope.Tile; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoInformationCommand"/> class.
        /// </summary>
        /// <param name="workspace">The parent workspace</param>
        public VideoInformationCommand(IWorkspace workspace)
            : base(workspace)
        { }
    }
}
