using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;

namespace Lantedor.IntrusionDetection.Module.Commands
{
    /// <summary>
    /// Command used to arm an intrusion area
    /// </summary>
    [SupportedApplicationType(ApplicationType.Monitoring)]
    [Synergis.Common.Config.Enumerations.FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    internal class ArmIntrusionAreaCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the group the command belongs to
        /// </summary>
        public override ICommandInfoGroup Group
        {
            // Shares the intrusion area group with acknowledge, silence and disarm.
            get { return WorkspaceCommandGroups.IntrusionAreas; }
        }

        /// <summary>
        /// Gets the icon for the command.
        /// </summary>
        public override ImageSource Icon
        {
            // Image shown next to the command name in menus.
            get { return ImageProvider.GetImageSource(Images.SmallImage.Add); }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id
        {
            // Identifier that callers use to invoke this command.
            get { return WorkspaceCommands.IntrusionAreaArm; }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public override string Name
        {
            // Localized display name.
            get { return TLanguage.GetString(0x1a3b);  }
        }

        /// <summary>
        /// Gets command priority (higher is better).
        /// </summary>
        public override int Priority
        {
            // Same priority as the other intrusion area commands.
            get { return 1; }
        }

        /// <summary>
        /// Gets the scope of the command.
        /// </summary>
        public override CommandScope Scope
        {
            // Evaluated again whenever the selection changes.
            get { return CommandScope.SelectionChanged; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ArmIntrusionAreaCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public ArmIntrusionAreaCommand(IWorkspace workspace) 
            : base(workspace)
        { }
    }
}
