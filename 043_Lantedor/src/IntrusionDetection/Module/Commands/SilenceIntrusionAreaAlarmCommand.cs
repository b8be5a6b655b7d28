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
    /// Command used to silence an intrusion area alarm
    /// </summary>
    [SupportedApplicationType(ApplicationType.Monitoring)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    internal class SilenceIntrusionAreaAlarmCommand : WorkspaceCommand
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
            get { return ImageProvider.GetImageSource(Images.SmallImage.Mute); }
        }

        /// <summary>
        /// Gets the command identifier.
        /// </summary>
        public override Guid Id
        {
            get { return WorkspaceCommands.IntrusionAreaSilenceAlarm; }
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public override string Name
        {
            get { return TLanguage.GetString(0x2e64); }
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
        /// Initializes a new instance of the <see cref="SilenceIntrusionAreaAlarmCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace.</param>
        public SilenceIntrusionAreaAlarmCommand(IWorkspace workspace)
            : base(workspace)
        { }

        /// <summary>
        /// Evaluate event handler.
        /// </summary>
        /// <param name="args">The arguments</param>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // Only a non-empty Guid parameter is handled here; anything else is left to other
            // handlers.
            Guid intrusionAreaGuid = (args.Parameter as Guid?) ?? Guid.Empty;
            if (intrusionAreaGuid != Guid.Empty)
            {
                // Whether the silence is allowed comes from the shared validation for this
                // workspace and area.
                args.CanExecute = IntrusionValidation.CanSilenceIntrusionAreaAlarm(this.Workspace, intrusionAreaGuid);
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
                // SilenceIntrusionAlarm can only be triggered if the capability is supported.
                if (intrusionArea != null && intrusionArea.Capabilities.HasFlag(IntrusionAreaCapabilities.SupportSilenceIntrusionAlarm))
                {
                    intrusionArea.SilenceIntrusionAlarm();
                }
                // Marked handled even if the area was missing or unsupported.
                args.Handled = true;
            }
        }
    }
}
