/*
 * An area, identified only by its entity guid, as an access point group.
 */
using System;
using Lantedor.AccessControl.Domain.Interfaces;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>An area of the role's units.</summary>
    public class Area : IAccessPointGroup
    {
        public Area(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; }
    }
}
