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
    /// Shunt door reader out command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Sentinel)]
    [FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public sealed class ShuntDoorReaderOutCommand : BaseShuntDoorCommand
    {
        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => WorkspaceCommands.ShuntDoorReaderOut;

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => string.Format(TLanguage.GetString(67108901), 
                                                     TLanguage.GetString(6738));
        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 3;


        // Uses the shunt format string with the "out" reader text. Priority 3 places it just
        // before the remove-out command.
        public ShuntDoorReaderOutCommand(Lantedor.Workspace.IWorkspace workspace) : base(workspace)
        {
        }
    }
}
