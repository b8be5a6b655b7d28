// Written from their callers in 049 (the partition and role filters of the entity search).
using Lantedor.Platform.Windows.Controls.Filters;
using Lantedor.Synergis.Common.Config;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Platform.Windows.Controls.ConfigFilters
{
    /// <summary>Offers the partitions, several at a time.</summary>
    public class PartitionFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes
        {
            get { return new EntityTypeCollection { { EntityType.Partition, new byte[0] } }; }
        }

        public override bool IsCheckable
        {
            get { return true; }
        }
    }

    /// <summary>Offers the roles; the search keeps only the entities of the one role chosen.</summary>
    public class RoleFilterConfig : EntityFilterConfig
    {
        public override IEntityTypeCollection EntityTypes
        {
            get { return new EntityTypeCollection { { EntityType.Role, new byte[0] } }; }
        }
    }
}
