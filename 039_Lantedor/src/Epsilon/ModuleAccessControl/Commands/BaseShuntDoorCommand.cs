using System;
using System.Windows.Input;
using System.Windows.Media;
using Lantedor.Epsilon.Common.Interfaces.Commands;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Platform.ViewModels;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Sentinel.Resources.Properties;
using Lantedor.Synergis.Common.Config.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Windows.Data.Application;
using Lantedor.Synergis.Windows.Data.FeatureManager;
using Lantedor.Workspace.Commands;

namespace Lantedor.Epsilon.ModuleAccessControl.Commands
{
    /// <summary>
    /// Base shunt door command.
    /// </summary>
    [SupportedApplicationType(ApplicationType.Sentinel)]
    [FeatureAvailability(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" })]
    public abstract class BaseShuntDoorCommand : WorkspaceCommand
    {
        /// <summary>
        /// Gets the category of the command.
        /// </summary>
        public override ICommandInfoGroup Group => WorkspaceCommandGroups.Doors;

        /// <summary>
        /// Gets the icon of the command.
        /// </summary>
        public override ImageSource Icon => ImageProvider.GetImageSource(Images.LargeImage.Door);

        /// <summary>
        /// Gets the command ID.
        /// </summary>
        public override Guid Id => new Guid();

        /// <summary>
        /// Name of the command
        /// </summary>
        public override string Name => TLanguage.GetString(10759);

        /// <summary>
        /// Priority of this command inside a command group.
        /// </summary>
        /// <value>
        /// The high priority number displays the command before the command with lower priority number.
        /// </value>
        public override int Priority => 1;

        /// <summary>
        /// Gets the command scope.
        /// </summary>
        public override CommandScope Scope => CommandScope.Generic;

        // This base holds the shared group, icon, feature gate and privilege check for the shunt
        // and remove-shunt reader commands. Subclasses override only the id, name and priority.
        protected BaseShuntDoorCommand(Lantedor.Workspace.IWorkspace workspace) : base(workspace)
        {
        }

        // The command is enabled only when the base allows it, the licensed feature is available,
        // and the operator has the MaintenanceMode privilege.
        public override void Evaluate(EvaluateCommandEventArgs args)
        {
            base.Evaluate(args);
            // The &= keeps any false already set by the base; a missing feature cannot turn a
            // disabled command back on.
            args.CanExecute &= FeatureAvailabilityManager.Instance.IsAvailable(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" });

            // A missing privilege forces the command off regardless of the earlier result.
            if (!Workspace.Privileges.HasPrivilege(Privilege.MaintenanceMode))
            {
                args.CanExecute = false;
            }
        }

        /// <summary>
        /// Determines if the given input gesture type is supported by this command.
        /// </summary>
        /// <param name="gestureType">Gesture type.</param>
        /// <returns></returns>
        public override bool IsInputGestureTypeSupported(CommandGesturesType gestureType)
        {
            // Keyboard and gesture input is ignored when the feature is not licensed, even though
            // the command stays registered.
            return base.IsInputGestureTypeSupported(gestureType) && FeatureAvailabilityManager.Instance.IsAvailable(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" });
        }

        /// <summary>
        /// Determines if the given input event type is supported by this command.
        /// </summary>
        /// <param name="args">Input arguments.</param>
        /// <returns></returns>
        public override bool IsInputSupported(InputEventArgs args)
        {
            // Raw input events are likewise rejected when the feature is unavailable.
            return base.IsInputSupported(args) && FeatureAvailabilityManager.Instance.IsAvailable(new[] { "3b68e4de-4e4e-406f-9212-41f340717a6a" });
        }
    }
}
