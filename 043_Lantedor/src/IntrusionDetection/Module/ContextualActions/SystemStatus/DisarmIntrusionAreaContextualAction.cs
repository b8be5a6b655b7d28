using System;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Epsilon.ModuleIntrusionDetection;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Module.Pages.SystemStatus.Providers;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.IntrusionDetection.Module.ContextualActions.SystemStatus
{
    /// <summary>
    /// This action will Disarm the selected intrusion areas.
    /// </summary>
    [ContextualAction(300)]
    public sealed class DisarmIntrusionAreaContextualAction : SystemStatusContextualAction
    {
        /// <summary>
        /// Gets the id of the action.
        /// </summary>
        public override Guid Id => new Guid("{0451FDE7-EACE-43E2-9668-6C7FB8E68AA3}");

        /// <summary>
        /// Constructor
        /// </summary>
        public DisarmIntrusionAreaContextualAction()
        {
            Icon = ImageProvider.GetImageSource((Images.SmallImage)26);
            Name = TLanguage.GetString(5026);
        }

        /// <summary>
        /// Returns whether the actions can be executed or not.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True if the action can be executed in the current context; false otherwise.</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // Disarm is offered if any one selected area can be disarmed.
            if (ProviderIsOfType(context.Provider, typeof(IntrusionAreaSystemStatusProvider))
                && Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                var canExecute = false;
                foreach (var intrusionArea in context.SelectedEntities)
                {
                    // The first area that allows disarming is enough, so the search stops there.
                    if (IntrusionValidation.CanDisarmIntrusionArea(Workspace, intrusionArea))
                    {
                        canExecute = true;
                        break;
                    }
                }
                return canExecute;
            }
            return false;
        }

        /// <summary>
        /// Executes the Disarm intrusion area action.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True of the command was executed; false otherwise.</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            if (Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                foreach (var intrusionAreaGuid in context.SelectedEntities)
                {
                    // Execute checks and fetches the entity on behalf of the provider's
                    // impersonated user, while CanExecute checks without that user, so the two
                    // checks can give different answers.
                    if(IntrusionValidation.CanDisarmIntrusionArea(Workspace, intrusionAreaGuid, context.Provider.UserToImpersonate))
                        Proxy.GetSecureEntity<IBOIntrusionArea>(intrusionAreaGuid, context.Provider.UserToImpersonate)?.DisarmZone();
                }
                return true;
            }
            // Nothing was executed when there is no logged-on proxy or no selection.
            return false;
        }
    }
}
