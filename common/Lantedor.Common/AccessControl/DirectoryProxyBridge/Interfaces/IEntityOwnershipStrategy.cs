// Written from its implementer and callers in 037 (which Directory entities the Access Manager role manages).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    /// <summary>Which Directory entities belong to a role, and what must be loaded of a type to know it.</summary>
    public interface IEntityOwnershipStrategy
    {
        bool IsManagedEntity(Guid entityGuid);

        ValidFlags GetFlagsToKnowIfManaged(EntityType entityType);

        /// <summary>The managed entities whose hardware unique id is known: entity guid to unique id (filled by the prefetch).</summary>
        IDictionary<Guid, Guid> Residents { get; }

        /// <summary>The hardware unique ids of the managed entities.</summary>
        ISet<Guid> KnownUniqueIds { get; }
    }
}
