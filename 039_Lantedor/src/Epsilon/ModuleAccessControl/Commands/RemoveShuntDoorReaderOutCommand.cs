using System;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Windows.Data.Application;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    /// <summary>
    /// Remove shunt door reader out command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Sentinel)]
    [FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class RemoveShuntDoorReaderOutCommand : BaseShuntDoorCommand
    {
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => WorkspaceCommands.RemoveShuntDoorReaderOut;

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => string.Format(TLanguage.GetString(67108902), 
                                                     TLanguage.GetString(6738));
        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 4;


        // Same string format as ShuntDoorReaderOutCommand with the "remove" text; priority 4
        // places it last among the four reader commands.
        public RemoveShuntDoorReaderOutCommand(Lantedor.Workspace.IWorkspace workspace) : base(workspace)
        {
        }
    }
}
