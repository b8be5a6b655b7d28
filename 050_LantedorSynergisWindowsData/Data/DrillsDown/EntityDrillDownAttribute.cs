using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    /// <summary>Registers the class as the drill-down of an entity type (the tree a report or browser opens on it).</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class EntityDrillDownAttribute : Attribute
    {
        public EntityDrillDownAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; private set; }
    }
}
