/*
 * Registers the base entity-selection control as the editor for the bypass-input action in any
 * usage, narrowing its entity browser to input functions of the Sensor subtype only.
 */
using Lantedor.Platform.Windows.Controls.Actions;
using Lantedor.IntrusionDetection.Common;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Actions;

namespace Lantedor.IntrusionDetection.Module.Controls.Actions
{
    [ActionControl(ActionType.IntrusionBypassInput, ActionUsage.Any)]
    public sealed class BypassIntrusionInputCtl : ActionEntitySelectionCtl
    {
        /// <summary>
        /// Gets or sets the Entity types to display in the entity browser.
        /// </summary>
        protected override IEntityTypeCollection SupportedEntityTypes
        {
            get
            {
                // Each read builds a new collection, so changes a caller makes to the returned one
                // do not carry into the next read.
                EntityTypeCollection entityTypes = new EntityTypeCollection();
                entityTypes.Add(EntityType.InputFunction, new[] { (byte)InputFunctionType.Sensor });

                return entityTypes;
            }
        }
    }
}
