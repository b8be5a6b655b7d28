/*
 * Arms an intrusion area with the instant perimeter arming data, taking the area's Guid from the
 * command parameter. Evaluate first sets CanExecute from a feature availability check. If no
 * earlier handler marked the event handled, it then replaces that value with the
 * IntrusionValidation result for perimeter arming. Execute looks the area up through the proxy's
 * entity manager and asks it to arm with the same kind of arming data.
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
    /// Command to arm an intrusion area on perimeter.
    /// </summary>
    [SupportedApplicationType(ApplicationType.SecurityCenter)]
    [FeatureAvailability("9fa21823-d7a7-4926-960c-1e43dce203cb")]
    public sealed class PerimeterArmIntrusionAreaCommand : WorkspaceCommand
    {
        /// <inheritdoc/>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.IntrusionAreas;

        /// <inheritdoc/>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.SmallImage.ArmPerimeter);

        /// <inheritdoc/>
        public override Guid Id => WorkspaceCommands.IntrusionAreaPerimeterArm;

        /// <inheritdoc/>
        public override string Name => TLanguage.GetString(TLanguageID.Arm_Perimeter);

        /// <inheritdoc/>
        public override int Priority => 1;

        /// <inheritdoc/>
        public override CommandScope Scope => CommandScope.SecurityDesk;

        /// <summary>
        /// Initializes a new instance of the <see cref="PerimeterArmIntrusionAreaCommand"/> class.
        /// </summary>
        /// <param name="workspace">The workspace in which the command is handled.</param>
        public PerimeterArmIntrusionAreaCommand(IWorkspace workspace)
            : base(workspace)
        {
        }

        /// <inheritdoc/>
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            // This value survives only when the event is not yet handled and the parameter yields
            // no Guid; every other path below overwrites it.
            args.CanExecute = Lantedor.Synergis.Windows.Data.FeatureManager.FeatureAvailabilityManager.Instance.IsAvailable("3b68e4de-4e4e-406f-9212-41f340717a6a");

            // When args arrive already handled, CanExecute is forced to false, replacing both the
            // earlier handler's value and the feature check result.
            if (!args.Handled)
            {
                // A null or non-Guid parameter becomes Guid.Empty and skips validation, leaving
                // Handled false and CanExecute at the feature check result.
                Guid intrusionAreaGuid = args.Parameter as Guid? ?? Guid.Empty;
                if (intrusionAreaGuid != Guid.Empty)
                {
                    args.CanExecute = IntrusionValidation.CanArmIntrusionArea(Workspace, intrusionAreaGuid, ArmingData.InstantPerimeter());
                    args.Handled = true;
                }
            }
            else
            {
                args.CanExecute = false;
            }
        }

        /// <inheritdoc/>
        public override void Execute(ExecuteCommandEventArgs args)
        {
            // A null or non-Guid parameter maps to Guid.Empty, which skips the lookup and arming.
            Guid intrusionAreaGuid = args.Parameter as Guid? ?? Guid.Empty;

            if (intrusionAreaGuid != Guid.Empty)
            {
                var intrusionArea = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
                intrusionArea?.ArmZone(ArmingData.InstantPerimeter());
            }
            // Unlike Evaluate, Handled is set even when the parameter yields no Guid or no
            // intrusion area is found for it.
            args.Handled = true;
       }
    }
}
