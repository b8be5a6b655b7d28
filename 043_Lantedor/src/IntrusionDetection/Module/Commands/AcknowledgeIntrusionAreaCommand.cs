using System;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Epsilon.ModuleIntrusionDetection;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Workspace.Commands;

namespace Lantedor.IntrusionDetection.Module.Commands
{
    /// <summary>
    /// Command used to acknowledge the alarm on an intrusion area
    /// </summary>
    [SupportedApplicationType(ApplicationType.Monitoring)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    internal class AcknowledgeIntrusionAreaCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the group the command belongs to
        /// </summary>
        public override ICommandInfoGroup Group
        {
            get { return WorkspaceCommandGroups.IntrusionAreas; }
        }

        /// <summary>
        /// Gets the icon for the command.
        /// </summary>
        public override ImageSource Icon
        {
            get { return ImageProvider.GetImageSource(Images.SmallImage.Config); }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.IntrusionAreaAckAlarm; }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(0x2e69); }
        }

        /// <summary>
        /// Gets command priority (higher is better).
        /// </summary>
        public override int Priority
        {
            get { return 1; }
        }

        /// <summary>
        /// Gets the scope of the command.
        /// </summary>
        public override CommandScope Scope
        {
            get { return CommandScope.SelectionChanged; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcknowledgeIntrusionAreaCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public AcknowledgeIntrusionAreaCommand(IWorkspace workspace)
            : base(workspace)
        { }

        /// <summary>
        /// Evaluate event handler.
        /// </summary>
        /// <param name="args">The arguments</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // A parameter that is not a Guid becomes Guid.Empty and the command leaves the request
            // unhandled for others.
            Guid intrusionAreaGuid = (args.Parameter as Guid?) ?? Guid.Empty;
            if (intrusionAreaGuid != Guid.Empty)
            {
                // Enabled state comes from the shared validation, not from the area's
                // capabilities.
                args.CanExecute = IntrusionValidation.CanAcknowledgeIntrusionAreaAlarm(this.Workspace, intrusionAreaGuid);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            Guid intrusionAreaGuid = (args.Parameter as Guid?) ?? Guid.Empty;
            if (intrusionAreaGuid != Guid.Empty)
            {
                IBOIntrusionArea intrusionArea = this.Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
                // AcknowledgeIntrusionAlarm can only be triggered if the capability is supported.
                if (intrusionArea != null && intrusionArea.Capabilities.HasFlag(IntrusionAreaCapabilities.SupportIntrusionAlarmAck))
                {
                    intrusionArea.AcknowledgeIntrusionAlarm();
                }
                // The request is marked handled even when the area is missing or cannot
                // acknowledge, so no other handler runs.
                args.Handled = true;
            }
        }
    }
}
