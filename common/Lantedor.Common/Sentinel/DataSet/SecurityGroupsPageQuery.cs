// Written from its caller (039's cardholder group browser item, which pages through a group's members): a page of the
// members of one group, of the kind the filter names, optionally only those of one partition. The Directory runs it.
using System;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class SecurityGroupsPageQuery : EntityPageQuery
    {
        /// <summary>The kind of members listed.</summary>
        public SecurityGroupsPageQueryType EntityTypeFilter { get; set; }

        /// <summary>The group whose members are listed.</summary>
        public Guid ParentId { get; set; }

        /// <summary>The partition the members must be in; Guid.Empty for any.</summary>
        public Guid SpecificPartition { get; set; }
    }
}
