/*
 * Arms the selected intrusion areas from the system status view with an arming mode the user
 * picks. CanExecute requires the intrusion area provider, a logged-on proxy, a non-empty selection
 * and at least one arming mode left by GetValidArmings. GetValidArmings starts from the ordered
 * list of all arming modes and passes it through each selected area's filter in turn. Execute
 * shows those modes in a dialog and applies the chosen one to every selected area.
 */
using System;
using System.Linq;
using Lantedor.Epsilon.ModuleIntrusionDetection;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Module.Pages.SystemStatus.Providers;
using Lantedor.IntrusionDetection.Windows.Controls.IntrusionArea;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;


namespace Lantedor.IntrusionDetection.Module.ContextualActions.SystemStatus
{
    /// <summary>
    /// This action will arm the selected intrusion areas.
    /// </summary>
    [ContextualAction(200)]
    public sealed class ArmIntrusionAreaContextualAction : SystemStatusContextualAction
    {
        /// <summary>
        /// Gets the id of the instruction.
        /// </summary>
        public override Guid Id => new Guid("{F5DEF474-C84E-43BE-A535-362324982EF0}");

        /// <summary>
        /// Constructor
        /// </summary>
        public ArmIntrusionAreaContextualAction()
        {
            // Name and icon are set once here and stay the same whatever the selection.
            Icon = ImageProvider.GetImageSource((Images.SmallImage)29);
            Name = TLanguage.GetString(5027);
        }

        /// <summary>
        /// Returns whether the actions can be executed or not.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True if the action can be executed in the current context; false otherwise.</returns>
        public override bool CanExecute(ISystemStatusContextualActionContext context)
        {
            return ProviderIsOfType(context.Provider, typeof(IntrusionAreaSystemStatusProvider))
                 && Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0
                 && GetValidArmings(context.SelectedEntities).Count > 0;
        }

        /// <summary>
        /// Each call to FilterInvalidArmings receives the list left by the previous area, so the
        /// result is what remains after every area's filter has been applied in order.
        /// </summary>
        private System.Collections.Generic.List<ArmingData> GetValidArmings(System.Collections.Generic.IList<Guid> intrusionAreas)
        {
            System.Collections.Generic.IList<ArmingData> validArmings = ArmingData.OrderedArmings.ToList();

            foreach (var intrusionArea in intrusionAreas)
            {
                validArmings = IntrusionValidation.FilterInvalidArmings(Workspace, intrusionArea, validArmings);
                // Once the list is empty, the remaining areas are not filtered.
                if (validArmings.Count == 0)
                    break;
            }

            // The list is copied only when the filter returned a type other than List.
            return validArmings as System.Collections.Generic.List<ArmingData> ?? validArmings.ToList();
        }

        /// <summary>
        /// Executes the arm intrusion area action.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>True of the command was executed; false otherwise.</returns>
        public override bool Execute(ISystemStatusContextualActionContext context)
        {
            if (Proxy != null && Proxy.IsLoggedOn && context.SelectedEntities != null && context.SelectedEntities.Count > 0)
            {
                System.Collections.Generic.List<ArmingData> validArmings = GetValidArmings(context.SelectedEntities);
                if (validArmings.Count > 0)
                {
                    ArmingData arming = null;
                    // The chosen arming is read before the using block disposes the dialog.
                    using (var armDialog = new ArmIntrusionAreaDialog())
                    {
                        armDialog.Initialize(Workspace, validArmings, false);

                        // Cancelling or closing the dialog leaves arming null, so Execute returns
                        // false without arming anything.
                        if (armDialog.ShowDialog() == true)
                        {
                            arming = armDialog.ArmingData;
                        }
                    }

                    if (arming != null)
                    {
                        foreach (var intrusionAreaGuid in context.SelectedEntities)
                        {
                            // The result of each arming attempt is ignored, so Execute returns
                            // true even if some areas could not be armed.
                            IntrusionExtensions.TryArmIntrusionArea(Workspace, intrusionAreaGuid, arming, true);
                        }
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
