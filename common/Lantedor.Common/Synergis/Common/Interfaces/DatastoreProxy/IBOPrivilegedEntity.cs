// Written from its callers in 049 (the access-right and accessible-partition browser items, ConfigurationPage).
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>
    /// An entity that privileges and partition access are given to: a user or a user group.
    /// </summary>
    public interface IBOPrivilegedEntity : IBOEntity
    {
        /// <summary>True for an administrator, who has every right.</summary>
        bool IsAdministrator { get; }

        /// <summary>True when the entity belongs to the user group, directly or, when asked, through other groups.</summary>
        bool IsMemberOfGroup(Guid userGroup, bool recursive);

        /// <summary>True when the entity administers at least one partition.</summary>
        bool IsPartitionAdmin();
    }
}
