using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz
{
    /// <summary>
    /// PtzMenuOkCommand class
    /// </summary>
    [FeatureAvailability(new[] { "5fda8299-48d2-413b-98da-f93c07964ddb" })]
    public sealed class PtzMenuOkCommand : WorkspaceCommand
    {
        #region Properties

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.Ptz; }
        }

        /// <summary>
        /// Gets the icon.
        /// </summary>
        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.RemotePlaybackPlay); }
        }

        /// <summary>
        /// Gets the unique identifier of the command.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.PtzMenuOk; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(5803); }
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
        /// Initializes a new instance of the <see cref="PtzMenuOkCommand"/> class.
        /// </summary>
        /// <param name="workspace">The parent workspace</param>
        public PtzMenuOkCommand(IWorkspace workspace)
            : base(workspace)
        { }
    }
}
