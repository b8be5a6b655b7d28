/*
 * An elevator, identified only by its entity guid, as an access point group.
 */
using System;
using Lantedor.AccessControl.Domain.Interfaces;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>An elevator of the role's units.</summary>
    public class Elevator : IAccessPointGroup
    {
        public Elevator(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; }
    }
}
