/*
 * A zone, identified only by its entity guid, as an access point group.
 */
using System;
using Lantedor.AccessControl.Domain.Interfaces;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A zone of the role's units.</summary>
    public class Zone : IAccessPointGroup
    {
        public Zone(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; }
    }
}
