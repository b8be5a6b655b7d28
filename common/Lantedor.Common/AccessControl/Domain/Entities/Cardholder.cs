using System;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A cardholder the role's units grant access to.</summary>
    public class Cardholder
    {
        public Cardholder(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; }
    }
}
