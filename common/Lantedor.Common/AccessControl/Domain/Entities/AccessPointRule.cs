using System;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>An access rule of the role's access points.</summary>
    public class AccessPointRule
    {
        public AccessPointRule(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; }
    }
}
