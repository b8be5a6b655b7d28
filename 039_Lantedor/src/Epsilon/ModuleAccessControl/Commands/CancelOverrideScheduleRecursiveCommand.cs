using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.Common.Core;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Windows.Core;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    /// <summary>
    /// Command for cancelling a unlock schedule recursively
    /// </summary>
    [SupportedApplicationType(ApplicationType.Sentinel)]
    [FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class CancelOverrideScheduleRecursiveCommand : WorkspaceCommand
    {
        // The recursive variant of the icon is rendered once in the constructor rather than on
        // every read of Icon.
        private readonly ImageSource m_icon;

        /// <summary>
        /// The type of the parameter.
        /// </summary>
        public override Type ArgumentType => typeof(bool);

        /// <summary>
        /// Gets the category of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Doors;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => m_icon;

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => WorkspaceCommands.CancelOverrideUnlockScheduleRecursive;

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => TLanguage.GetString(6797);

        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 5;

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope => CommandScope.Generic;

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelOverrideScheduleRecursiveCommand" /> class.
        /// </summary>
        /// <param name="workspace">.The workspace.</param>
        public CancelOverrideScheduleRecursiveCommand(IWorkspace workspace)
            : base(workspace)
        {
            // The cancel-schedule image is wrapped by RenderRecursiveImage so this command is
            // visually distinct from the single-door cancel command.
            m_icon = EntityImage.RenderRecursiveImage(ImageProvider.GetImageSource(Images.SmallImage.CancelUnlockSchedule));
        }
    }
}
