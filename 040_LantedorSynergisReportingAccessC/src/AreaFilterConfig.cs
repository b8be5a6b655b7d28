/*
 * Configures the entity pickers and drill-down used by the area reports. Area pickers allow a
 * single OrgEntry selection without checkboxes, and the presence variant also excludes
 * synchronized entities. The cardholder picker offers holders, cardholders and cardholder groups
 * with checkboxes. The presence drill-down configuration reports that federation is not supported.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Reporting.Filters;
using WarningMode = Lantedor.Synergis.Common.Interfaces.Reporting.WarningMode;

namespace Lantedor.Synergis.Reporting.AccessControl
{
    internal class AreaFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes => new EntityTypeCollection
        {
            { EntityType.OrgEntry, Array.Empty<byte>() }
        };

        public override IList<EntityType> SelectableEntityTypes => new List<EntityType>
        {
            EntityType.OrgEntry
        };

        /// <summary>
        /// Single selection combined with IsCheckable set to false lets the user pick one area at a
        /// time.
        /// </summary>
        public override SelectionMode SelectionMode => SelectionMode.Single;

        public override bool IsCheckable => false;
    }


    public class AreaPresenceReportDrillDownConfiguration : Lantedor.Synergis.Common.Interfaces.Reporting.IDrillDownConfiguration
    {
        public bool SupportsFederated => false;
    }

    internal sealed class AreaPresenceFilterConfig : AreaFilterConfig
    {
        public override bool AllowSynchronizedEntities => false;
    }

    /// <summary>
    /// Holders, cardholders and cardholder groups can all be picked, so the presence report
    /// receives a mix of individual cardholders and groups to expand.
    /// </summary>
    internal sealed class CardholderFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes => new EntityTypeCollection
        {
            { EntityType.Holder, Array.Empty<byte>() }, { EntityType.Cardholder, Array.Empty<byte>() }, { EntityType.HoldersGrp, Array.Empty<byte>() }
        };

        public override bool IsCheckable => true;
    }
}
