// Members of the directory interfaces that 049's entity browser (its items, views and drag and drop)
// calls, written from those callers.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public partial interface IBOEntity
    {
        /// <summary>The entity's direct children (members of a group, of a partition, ...).</summary>
        List<Guid> Children { get; }

        /// <summary>The entities that hold this one as a child.</summary>
        List<Guid> Parents { get; }

        /// <summary>The entity's parents in the area hierarchy.</summary>
        List<Guid> HierarchicalParents { get; }

        /// <summary>Adds every ancestor of the entity through its parents to the list.</summary>
        void GetAllParents(ref List<Guid> parents);

        /// <summary>The role or server the entity is reached through on the network (a unit's access manager); Guid.Empty for none (040).</summary>
        Guid NetworkParent { get; }
    }

    public partial interface IBOPartition
    {
        /// <summary>The partitions directly below this one.</summary>
        List<Guid> ChildPartitions { get; }

        /// <summary>True for a partition that is not shown to users (the system partition, ...).</summary>
        bool HiddenFromUI { get; }

        /// <summary>True when the user or group administers the partition.</summary>
        /// <param name="privilegedEntity">The user or user group.</param>
        /// <param name="includeInherited">True to count the rights given on parent partitions.</param>
        /// <param name="includeUserGroups">True to count the rights given to the user's groups.</param>
        bool IsPartitionAdministrator(Guid privilegedEntity, bool includeInherited, bool includeUserGroups);

        /// <summary>
        /// True when the user or group administers the partition; lists the ancestors (user
        /// groups) the right comes from, and tells whether the entity itself is among them.
        /// </summary>
        bool IsPartitionAdministrator(Guid privilegedEntity, bool includeInherited, bool includeUserGroups, ref List<Guid> accessAncestors, out bool selfInAncestors);

        /// <summary>The access of a user or group to the partition.</summary>
        PartitionAccessInfo GetPartitionInfoForUser(Guid privilegedEntity);

        /// <summary>Gives a user or group access to the partition, as administrator or not.</summary>
        void AddUserAccess(Guid privilegedEntity, bool isAdministrator);

        /// <summary>Takes away a user's or group's access to the partition.</summary>
        void RemoveUserAccess(Guid privilegedEntity);

        /// <summary>True when the user or group can reach the partition.</summary>
        bool IsAccessibleFrom(Guid privilegedEntity);
    }

    public partial interface IBOSystemConfiguration
    {
        /// <summary>The network that entities without a network belong to.</summary>
        Guid DefaultNetwork { get; }
    }

    public partial interface IBOUser : IBOPrivilegedEntity
    {
        // Read by 040's reports.
        string EmailAddress { get; }
        /// <summary>True when the user asked for report times in each device's own time zone.</summary>
        bool QueryUsingDeviceTimeZones { get; }
    }
}
