/*
 * Arms an intrusion area with the instant master arming data, taking the area's Guid from the
 * command parameter. Evaluate asks IntrusionValidation whether that arming is allowed for the area
 * in the current workspace. Execute looks the area up through the proxy's entity manager and asks
 * it to arm. Both methods build their arming data with ArmingData.InstantMaster(), so the check
 * and the action use the same kind of arming.
 */
namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    using System;
    using System.Windows.Media;

    using Lantedor.Epsilon.Common.Interfaces.Commands;
    using Lantedor.Epsilon.Common.Interfaces.Workspace;
    using Lantedor.Epsilon.ModuleIntrusionDetection;
    using Lantedor.IntrusionDetection.Common;
    using Lantedor.Sentinel.Common.Enumerations;
    using Lantedor.Sentinel.Resources;
    using Lantedor.Synergis.Common.Config.Enumerations;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
    using Lantedor.Synergis.Windows.Data.FeatureManager;
    using Lantedor.Synergis.Windows.Data.Application;
    using Lantedor.Workspace.Commands;

    /// <summary>
    /// Command to arm an intrusion area on master.
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityCenter)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class MasterArmIntrusionAreaCommand : WorkspaceCommand
    {
        /// <inheritdoc/>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.IntrusionAreas;

        /// <inheritdoc/>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.ArmMaster);

        /// <inheritdoc/>
        public override Guid Id => WorkspaceCommands.IntrusionAreaMasterArm;

        /// <inheritdoc/>
        public override string Name => TLanguage.GetString(TLanguageID.Arm_Master);

        /// <inheritdoc/>
        public override int Priority => 1;

        /// <inheritdoc/>
        public override CommandScope Scope => CommandScope.SecurityDesk;

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterArmIntrusionAreaCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace in which the command is handled.</param>
        public MasterArmIntrusionAreaCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <inheritdoc/>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // A null parameter, or one that is not a Guid, becomes Guid.Empty, so both cases
            // behave exactly like an empty Guid.
            Guid intrusionAreaGuid = args.Parameter as Guid? ?? Guid.Empty;
            // With no area Guid, Handled stays false and CanExecute is left as it arrived.
            if (intrusionAreaGuid != Guid.Empty)
            {
                args.CanExecute = IntrusionValidation.CanArmIntrusionArea(Workspace, intrusionAreaGuid, ArmingData.InstantMaster());
                args.Handled = true;
            }
        }

        /// <inheritdoc/>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            Guid intrusionAreaGuid = args.Parameter as Guid? ?? Guid.Empty;
            if (intrusionAreaGuid != Guid.Empty)
            {
                // If no intrusion area is found for the Guid, the null-conditional call below
                // skips arming, yet Handled is still set to true.
                var intrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
                intrusionArea?.ArmZone(ArmingData.InstantMaster());
                args.Handled = true;
            }
        }
    }
}
