// Written from its callers in 054 and 039.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.DrillsDown
{
    /// <summary>Registers the class as the drill down of the entities of these types.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class EntityDrillDownAttribute : Attribute
    {
        public EntityDrillDownAttribute(params EntityType[] entityTypes)
        {
            EntityTypes = entityTypes ?? new EntityType[0];
        }

        public EntityType[] EntityTypes { get; private set; }
    }
}
