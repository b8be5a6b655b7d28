// Written from its callers in 054 (the drill-downs read it on the entity type's field): the privilege an access
// level on entities of that type requires.
using System;

namespace Lantedor.Synergis.Common.Enumerations
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class EntityTypeAccessAttribute : Attribute
    {
        public EntityTypeAccessAttribute(EntityAccessLevel accessLevel, string requiredPrivilege)
        {
            AccessLevel = accessLevel;
            RequiredPrivilege = new Guid(requiredPrivilege);
        }

        public EntityAccessLevel AccessLevel { get; private set; }

        public Guid RequiredPrivilege { get; private set; }
    }
}
