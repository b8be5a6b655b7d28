using System;
using System.Linq;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Routables.Actions;
using Lantedor.Platform.Reporting.SystemStatus.Providers;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Directory.Proxy.BO;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Routables.Actions;
using Sentinel = Lantedor.Sentinel;

namespace Lantedor.IntrusionDetection.Module.ContextualActions.SystemStatus
{
    /// <summary>
    /// This action will Bypass input on intrusion controller
    /// </summary>
    [ContextualAction(200)]
    public sealed class BypassInputContextualAction : SystemStatusContextualAction
    {
        /// <summary>
        /// Public so that other code can refer to this action by its id.
        /// </summary>
        public static readonly Guid ActionId = new Guid("{988B39DC-D683-45BB-A4D6-91025AF36556}");

        /// <summary>
        /// Gets the id of the action.
        /// </summary>
        public override Guid Id => ActionId;

        /// <summary>
        /// Constructor
        /// </summary>
        public BypassInputContextualAction()
        {
            Icon = ImageProvider.GetImageSource((Images.SmallImage)251);
            Name = TLanguage.GetString(134228901);
        }

        /// <summary>
        /// Returns whether the actions can be executed or not.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True if the action can be executed in the current context; false otherwise.</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // Shown when at least one selected input can have its bypass changed; inputs that
            // cannot are skipped during Execute.
            return ProviderIsOfType(context.Provider, typeof(InputOutputSystemStatusProvider)) && Proxy != null 
                && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0
                && context.SelectedEntities.Any(e => Epsilon.ModuleIntrusionDetection.IntrusionValidation.CanChangeInputBypass(Workspace, e));
        }

        /// <summary>
        /// Executes the bypass input action.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True of the command was executed; false otherwise.</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            if (ProviderIsOfType(context.Provider, typeof(
                InputOutputSystemStatusProvider)) && Proxy != null 
                && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                var fail = false;
                foreach (var input in context.SelectedEntities)
                {
                    // Inputs that are already bypassed are skipped, so only inputs that need a
                    // change send an action.
                    if (Epsilon.ModuleIntrusionDetection.IntrusionValidation.CanChangeInputBypass(Workspace, input) &&
                        Workspace.Proxy.EntityManager.GetEntity<TBOIntrusionUnitInput>(input).BypassedState != BypassedState.Bypassed)
                    {
                        var manualAction = ActionHelper.CreateManualAction<BypassInputAction>(Workspace, (ActionType)98314, input);
                        // One failed send marks the whole run as failed, but the remaining inputs
                        // are still processed.
                        fail |= !Workspace.Proxy.EventManager.SendAction(manualAction);
                    }
                }

                // True only if every action that was sent succeeded; it is also true when nothing
                // needed sending.
                return !fail;
            }

            return false;
        }
    }
}
