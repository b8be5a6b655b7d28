/*
 * Toggles the activation flag of the selected intrusion units, with one menu entry that either
 * activates or deactivates. CanExecute offers the action only when every selected entity is an
 * intrusion unit and all of them share the same IsActivated value, and it sets Name and Icon from
 * that shared value. Execute recomputes the shared value, asks for confirmation before turning
 * activated units off, then sets each unit to the opposite value and writes all changes with one
 * UpdateDS call. Execute then calls CanExecute again so the label and icon match the new state.
 * GetCommonUnitActivationValue is the helper both methods depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Lantedor.IntrusionDetection.Ddk;
using Lantedor.IntrusionDetection.Windows.Controls;
using Lantedor.Platform.Windows.Controls.ContextualActions;
using Lantedor.Platform.Windows.Data.ContextualActions;
using Lantedor.Platform.Interfaces.ContextualActions;
using Lantedor.Sentinel.Common.Enumerations;
using Lantedor.Sentinel.Resources;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Windows.Controls;
using Sentinel = Lantedor.Sentinel;
using Synergis = Lantedor.Synergis;

namespace Lantedor.IntrusionDetection.Module.ContextualActions
{
    /// <summary>
    /// This contextual action activates or deactivates the selected intrusion units.
    /// </summary>
    [ContextualAction(250, "{4E3DF5F0-C25C-491F-816B-F9CE1B529A8E}")]
    [AccessReservedToAdmin]
    public sealed class ActivateDeactivateIntrusionUnitContextualMenu : CommonTaskContextualAction
    {
        /// <summary>
        /// Gets the unique ID associated with the contextual action.
        /// </summary>
        public override Guid Id => new Guid("{760F540E-40B0-4486-A147-A22C34C6F402}");

        /// <summary>
        /// Query whether the action can be executed in the given context.
        /// </summary>
        /// <param name="context">The configuration context.</param>
        /// <returns>True if the action can be executed, false otherwise.</returns>
        public override bool CanExecute(IConfigurationContextualActionContext context)
        {
            // Proxy must be checked here because GetCommonUnitActivationValue dereferences
            // Proxy.EntityManager without its own check.
            if (base.CanExecute(context) && context.SelectedEntities != null && context.SelectedEntities.Count > 0 && Workspace != null && Proxy != null)
            {
                // Null means the selection is mixed or holds a non-unit entity, so the action is
                // not offered.
                var activated = GetCommonUnitActivationValue(context);
                if (activated.HasValue)
                {
                    // The label and icon describe the change that will happen: units that are all
                    // activated get one pair, units that are all deactivated get the other.
                    if (activated.Value)
                    {
                        Name = TLanguage.GetString(12518);
                        Icon = ImageProvider.GetImageSource((Images.SmallImage)491);
                    }
                    else
                    {
                        Name = TLanguage.GetString(12519);
                        Icon = ImageProvider.GetImageSource((Images.SmallImage)492);
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Execute the action in the given context.
        /// </summary>
        /// <param name="context">The configuration context.</param>
        /// <returns>True if the action was successfully executed, false otherwise.</returns>
        public override bool Execute(IConfigurationContextualActionContext context)
        {
            // Anything other than true from EndModifications stops the action before any entity is
            // changed.
            if (context.Page.EndModifications() == true && context.SelectedEntities != null)
            {
                // The value is recomputed because unit states can change between the CanExecute
                // call and the click.
                var activated = GetCommonUnitActivationValue(context);
                if (activated.HasValue)
                {
                    var value = activated.GetValueOrDefault();
                    // Only the case where the units are currently activated, that is deactivation,
                    // asks for confirmation; activation goes ahead without a prompt.
                    if (value)
                    {
                        string message;
                        // With one selected unit the message shows its name; with three units the
                        // message receives the count 3 instead.
                        if (context.SelectedEntities.Count == 1)
                        {
                            var unit = Proxy.EntityManager.GetEntity<IBOEntity>(GetUnderlyingGuid(context.SelectedEntities[0]));
                            message = string.Format(TLanguage.GetString(12520), unit.Name);
                        }
                        else
                        {
                            message = string.Format(TLanguage.GetString(12521), context.SelectedEntities.Count);
                        }

                        var result = EmoMessageBox.Show(message, string.Empty, TLanguage.GetString(3381), TLanguage.GetString(18), (EmoMessageBoxImage)4, (EmoMessageBoxInput)0, null);
                        // If the dialog returns this input, nothing has been modified yet and the
                        // method stops with false.
                        if (result.Input == (EmoMessageBoxInput)1)
                        {
                            return false;
                        }
                    }

                    // Each unit gets the inverse of the common value, so if all were true they all
                    // become false.
                    foreach (var guid in context.SelectedEntities)
                    {
                        var intrusionUnit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(GetUnderlyingGuid(guid));
                        if (intrusionUnit != null)
                        {
                            intrusionUnit.IsActivated = !value;
                        }
                    }

                    // The changes are written once, after every unit in the loop has been updated.
                    Proxy.EntityManager.UpdateDS();

                    // The return value is discarded; the call is made only so that Name and Icon
                    // are updated.
                    CanExecute(context);
                    return true;
                }
            }

            return false;
        }

        #region Methods
        /// <summary>
        /// Example traces: units [true, true] give true; [true, false] give null at the second
        /// unit; any id that does not resolve to an intrusion unit gives null; an empty selection
        /// leaves the result null.
        /// </summary>
        private bool? GetCommonUnitActivationValue(IConfigurationContextualActionContext context)
        {
            bool? result = null;
            foreach (var guid in context.SelectedEntities)
            {
                var intrusionUnit = Proxy.EntityManager.GetEntity<IBOIntrusionUnit>(GetUnderlyingGuid(guid));
                if (intrusionUnit != null)
                {
                    if (result == null)
                    {
                        result = intrusionUnit.IsActivated;
                        continue;
                    }
                    else
                    {
                        if (result == intrusionUnit.IsActivated)
                        {
                            continue;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            return result;
        }
        #endregion

    }
}
