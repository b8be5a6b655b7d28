using System;
using LantedorWindowsControls = Lantedor.Platform.Windows.Controls;
using Lantedor.IntrusionDetection.Module.Pages.SystemStatus.Providers;
using Lantedor.IntrusionDetection.Routables.Actions;
using LantedorPlatformWindowsControlsContextualActions = Lantedor.Platform.Windows.Controls.ContextualActions;
using LantedorSentinelCommonEnumerations = Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using LantedorSentinelResources = Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Sentinel = Lantedor.Sentinel;
using System.Linq;


namespace Lantedor.IntrusionDetection.Module.ContextualActions.SystemStatus
{
    /// <summary>
    /// The action acknowledges the intrusion alarm.
    /// </summary>
    [ContextualAction(350)]
    public class AcknowledgeIntrusionAlarmContextualAction : SystemStatusContextualAction
    {
        /// <summary>
        /// Gets the unique ID associated with the contextual action.
        /// </summary>
        public override Guid Id => new Guid("B5297B3E-9878-4346-ABC1-D59C000AB421");

        /// <summary>
        /// Initializes a new instance of the <see cref="AcknowledgeIntrusionAlarmContextualAction"/> class.
        /// </summary>
        public AcknowledgeIntrusionAlarmContextualAction()
        {
            Icon = LantedorSentinelResources.ImageProvider.GetImageSource((LantedorSentinelCommonEnumerations.Images.SmallImage)4);
            Name = LantedorSentinelResources.TLanguage.GetString(11882);
        }

        /// <summary>
        /// Returns whether the actions can be executed or not.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True if the action can be executed in the current context; false otherwise.</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // Every selected area must allow acknowledgement, unlike trigger, disarm and bypass,
            // which need only one allowed entity.
            return ProviderIsOfType(context.Provider, typeof(IntrusionAreaSystemStatusProvider))
                && Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0
                && context.SelectedEntities.All(a => Epsilon.ModuleIntrusionDetection.IntrusionValidation.CanAcknowledgeIntrusionAreaAlarm(Workspace, a));
        }

        /// <summary>
        /// Execute the acknowledge intrusion alarm action.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True of the command was executed; false otherwise.</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            // The per-area check is repeated here because the state can change between showing the
            // menu and executing it.
            if (Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                foreach (var intrusionAreaGuid in context.SelectedEntities)
                {
                    if(Epsilon.ModuleIntrusionDetection.IntrusionValidation.CanAcknowledgeIntrusionAreaAlarm(Workspace, intrusionAreaGuid))
                    {
                        var zone = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(intrusionAreaGuid);
                        // An area that cannot be resolved is skipped instead of throwing.
                        zone?.AcknowledgeIntrusionAlarm();
                    }
                }
                return true;
            }
            // Nothing was executed when there is no logged-on proxy or no selection.
            return false;
        }
    }
}
