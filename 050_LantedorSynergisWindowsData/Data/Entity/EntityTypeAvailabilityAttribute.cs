using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Entity
{
    /// <summary>The class is offered only where the entity type is (by licence and by the user's view of the system).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class EntityTypeAvailabilityAttribute : Attribute
    {
        public EntityTypeAvailabilityAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; private set; }
    }
}
