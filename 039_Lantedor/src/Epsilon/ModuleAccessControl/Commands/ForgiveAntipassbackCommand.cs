using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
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
    /// Command for forgiving a entity from anti-passback
    /// </summary>
    [SupportedApplicationType(ApplicationType.Sentinel)]
    [FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class ForgiveAntipassbackCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the category of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Doors;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.Presence);

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => WorkspaceCommands.ForgiveAntipassback;

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => TLanguage.GetString(1255);

        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 3;

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope => CommandScope.Generic;

        /// <summary>
        /// Initializes a new instance of the <see cref="ForgiveAntipassbackCommand" /> class.
        /// </summary>
        /// <param name="workspace">The Workspace.</param>
        public ForgiveAntipassbackCommand(IWorkspace workspace)
            : base(workspace)
        {
        }
    }
}
