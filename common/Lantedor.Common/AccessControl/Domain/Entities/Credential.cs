using System;

namespace Lantedor.AccessControl.Domain.Entities
{
    /// <summary>A credential (card) of a cardholder.</summary>
    public class Credential
    {
        public Credential(Guid entityGuid)
        {
            EntityGuid = entityGuid;
        }

        public Guid EntityGuid { get; }
    }
}
