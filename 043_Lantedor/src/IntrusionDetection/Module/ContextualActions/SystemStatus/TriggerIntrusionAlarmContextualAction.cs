/*
 * Triggers the intrusion alarm on the selected intrusion areas from the system status view.
 * CanExecute offers the action when the intrusion area provider is active, the proxy is logged on
 * and at least one selected area passes CanTriggerIntrusionAlarm. Execute checks each area again
 * and triggers the alarm only on areas that pass the check and resolve to an entity.
 */
using System;
using System.Linq;
using Lantedor.IntrusionDetection.Module.Pages.SystemStatus.Providers;
using LantedorPlatformWindowsControlsContextualActions = Lantedor.Platform.Windows.Controls.ContextualActions;
using LantedorSentinelCommonEnumerations = Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using LantedorSentinelResources = Lantedor.Sentinel.Resources;
using Synergis = Lantedor.Synergis;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Epsilon = Lantedor.Epsilon;
using Sentinel = Lantedor.Sentinel;

namespace Lantedor.IntrusionDetection.Module.ContextualActions.SystemStatus
{
    /// <summary>
    /// The action triggers the intrusion alarm.
    /// </summary>
    [ContextualAction(400)]
    public sealed class TriggerIntrusionAlarmContextualAction : SystemStatusContextualAction
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerIntrusionAlarmContextualAction"/> class.
        /// </summary>
        public TriggerIntrusionAlarmContextualAction()
        {
            // Icon and name are fixed at construction and are not changed by CanExecute.
            Icon = LantedorSentinelResources.ImageProvider.GetImageSource((LantedorSentinelCommonEnumerations.Images.SmallImage)253);
            Name = LantedorSentinelResources.TLanguage.GetString(8313);
        }

        public override Guid Id => new Guid("{8BE2D8CF-10CE-44A4-9D99-37C42EDB1455}");

        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            // Any is used, so a selection that mixes areas that can and cannot be triggered still
            // enables the action.
            return ProviderIsOfType(context.Provider, typeof(IntrusionAreaSystemStatusProvider))
                && Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0
                && context.SelectedEntities.Any(a => Epsilon.ModuleIntrusionDetection.IntrusionValidation.CanTriggerIntrusionAlarm(Workspace, a));
        }

        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            // Execute does not repeat the provider type check that CanExecute makes.
            if (Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                foreach (var selectedEntity in context.SelectedEntities)
                {
                    // Areas that fail the check are skipped, so only part of the selection may be
                    // triggered.
                    if(Epsilon.ModuleIntrusionDetection.IntrusionValidation.CanTriggerIntrusionAlarm(Workspace , selectedEntity))
                    { 
                        // The null-conditional call skips ids that do not resolve to an intrusion
                        // area.
                        var zone = Proxy.EntityManager.GetEntity<IBOIntrusionArea>(selectedEntity);
                        zone?.TriggerIntrusionAlarm();
                    }
                }
                // True is returned whenever the guard passes, even if no area was triggered.
                return true;
            }
            return false;
        }
    }
}
