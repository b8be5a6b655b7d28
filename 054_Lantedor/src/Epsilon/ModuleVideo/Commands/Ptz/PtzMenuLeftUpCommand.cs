using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Workspace.Commands;
using System;
using System.Windows.Media;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz
{
    /// <summary>
    /// PtzMenuLeftUpCommand class
    /// </summary>
    public sealed class PtzMenuLeftUpCommand : WorkspaceCommand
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
            get { return ImageProvider.GetImageSource(Images.SmallImage.PtzMenuLeftUp); }
        }

        /// <summary>
        /// Gets the unique identifier of the command.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.PtzMenuLeftUp; }
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(5801); }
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
        /// Initializes a new instance of the <see cref="PtzMenuLeftUpCommand"/> class.
        /// </summary>
        /// <param name="workspace">The parent workspace</param>
        public PtzMenuLeftUpCommand(IWorkspace workspace)
            : base(workspace)
        { }

        /// <summary>
        /// Determines whether [is input gesture type supported] [the specified gesture].
        /// </summary>
        /// <param name="gesture">The gesture.</param>
        /// <returns></returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gesture)
        {
            return false;
        }
    }
}
