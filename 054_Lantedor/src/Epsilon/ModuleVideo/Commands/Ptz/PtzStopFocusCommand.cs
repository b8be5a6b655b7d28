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
    /// Represents the PtzStopFocus command.
    /// </summary>
    [FeatureAvailability("5fda8299-48d2-413b-98da-f93c07964ddb")]
    public sealed class PtzStopFocusCommand : WorkspaceCommand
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
        public override Guid Id => WorkspaceCommands.PtzStopFocus;

        /// <summary>
        /// Gets or sets a value indicating whether this command is available only locally.
        /// </summary>
        public override bool IsLocalOnly => false;

        /// <summary>
        /// Gets the display name of the command.
        /// </summary>
        public override string Name => TLanguage.GetString(5301);

        /// <summary>
        /// Gets the scope of the command.
        /// </summary>
        public override CommandScope Scope => CommandScope.Local | CommandScope.Remote;

        /// <summary>
        /// Initializes a new instance of the <see cref="PtzStopFocusCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public PtzStopFocusCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <summary>
        /// Gets a value indicating whether this command supports specified input gesture type.
        /// </summary>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gesture)
        {
            // Only keyboard keys can be bound to stop focus; it is also dispatched internally when
            // a focus key is released.
            return gesture.HasFlag(CommandGesturesType.KeyboardKey); // Not the MouseGesture or JoytickButton
        }
    }
}
