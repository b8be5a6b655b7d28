using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Workspace.Commands;
using Lantedor.Platform.Resources;

namespace Lantedor.Epsilon.ModuleVideo.Commands.Ptz
{
    /// <summary>
    /// Represents the PtzStopPanTilt command.
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class PtzStopPanTiltCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the group of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Ptz;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.PtzStop);

        /// <summary>
        /// Gets the ID of the command.
        /// </summary>
        public override Guid Id => WorkspaceCommands.PtzStopPanTilt;

        /// <summary>
        /// Gets or sets a value indicating whether this command is available only locally.
        /// </summary>
        public override bool IsLocalOnly => false;

        /// <summary>
        /// Gets the display name of the command.
        /// </summary>
        public override string Name => string.Empty;

        /// <summary>
        /// Gets the scope of the command.
        /// </summary>
        public override CommandScope Scope => CommandScope.Local | CommandScope.Remote;

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzStopPanTiltCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PtzStopPanTiltCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this command supports specified input gesture type.
        /// </summary>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gesture)
        {
            // No gesture of any kind can be bound, and the name is empty, so this command is
            // reachable only by dispatching its ID from code.
            return false;
        }
    }
}
