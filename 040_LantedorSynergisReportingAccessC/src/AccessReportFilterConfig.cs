/*
 * Limits the access report's entity picker to areas, access point groups and zones, and leaves out
 * synchronized entities. The EntityTypes getter builds a new collection on each read and pairs
 * each type with an empty byte array.
 */
using System;
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting.AccessControl;

internal class AccessReportFilterConfig : EntityFilterConfig
{
    public override bool AllowSynchronizedEntities
    {
        get
        {
            return false;
        }
    }

    public override IEntityTypeCollection EntityTypes
    {
        get
        {
            return new EntityTypeCollection
            {
                {
                    EntityType.Area,
                    Array.Empty<byte>()
                },
                {
                    EntityType.AccessPointGroup,
                    Array.Empty<byte>()
                },
                {
                    EntityType.Zone,
                    Array.Empty<byte>()
                }
            };
        }
    }
}
