// Written from its callers in 054 and 039.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Entity
{
    /// <summary>Makes the class available only where the entity type is.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class EntityTypeAvailabilityAttribute : Attribute
    {
        public EntityTypeAvailabilityAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; private set; }
    }
}
