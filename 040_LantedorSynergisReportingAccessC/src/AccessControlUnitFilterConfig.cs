/*
 * Configures the unit picker of the unit activity report filter so that it lists and selects only
 * HID unit entities and shows check boxes for picking several.
 */
using System.Collections.Generic;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    internal sealed class AccessControlUnitFilterConfig : EntityFilterConfig
    {
        public override IList<EntityType> SelectableEntityTypes
        {

            // Each read builds a new list, so a caller that changes it does not affect later
            // reads.
            get { return new List<EntityType> { EntityType.HIDUnit }; }
        }

        public override IEntityTypeCollection EntityTypes
        {
            get
            {

                return new EntityTypeCollection { EntityType.HIDUnit };
            }
        }

        public override bool IsCheckable
        {
            get
            {
                return true;
            }
        }

    }
}
