/*
 * Triggers an intrusion alarm on one intrusion area, identified by the Guid passed as the command
 * parameter. Evaluate defers to IntrusionValidation.CanTriggerIntrusionAlarm for the workspace and
 * area. Execute resolves the area through the proxy's entity manager and calls its
 * TriggerIntrusionAlarm. No arming data is involved at any step.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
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

    /// <summary>
    /// Command to trigger an intrusion alarm
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityCenter)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class TriggerIntrusionAlarmCommand : WorkspaceCommand
    {
        /// <inheritdoc/>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.IntrusionAreas;

        /// <inheritdoc/>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.Intrusion);

        /// <inheritdoc/>
        public override Guid Id => WorkspaceCommands.IntrusionAreaTriggerAlarm;

        /// <inheritdoc/>
        public override string Name => TLanguage.GetString(TLanguageID.TriggerIntrusionAlarm);

        /// <inheritdoc/>
        public override int Priority => 1;

        /// <inheritdoc/>
        public override CommandScope Scope => CommandScope.SecurityDesk;

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerIntrusionAlarmCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace in which the command is handled.</param>
        public TriggerIntrusionAlarmCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <inheritdoc/>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // A null or non-Guid parameter maps to Guid.Empty, so the command then leaves the
            // event unhandled and CanExecute unchanged.
            Guid intrusionAreaGuid = args.Parameter as Guid? ?? Guid.Empty;

            if (intrusionAreaGuid != Guid.Empty)
            {
                // Only the validation helper decides availability here; Evaluate adds no check of
                // its own.
                args.CanExecute = IntrusionValidation.CanTriggerIntrusionAlarm(Workspace, intrusionAreaGuid);
                args.Handled = true;
            }
        }

        /// <inheritdoc/>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            Guid intrusionAreaGuid = args.Parameter as Guid? ?? Guid.Empty;

            if (intrusionAreaGuid != Guid.Empty)
            {
                // When no intrusion area matches the Guid, the null-conditional call below does
                // nothing, but the event is still marked handled.
                var intrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
                intrusionArea?.TriggerIntrusionAlarm();
                args.Handled = true;
            }
        }
    }
}
