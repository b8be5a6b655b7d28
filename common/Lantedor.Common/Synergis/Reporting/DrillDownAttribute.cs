// Written from its callers in 040 (the entity type a report's rows drill down to, and the configuration of that drill-down).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Lets the user drill down from a report's rows to the entities of a type.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class DrillDownAttribute : Attribute
    {
        public DrillDownAttribute(EntityType entityType)
            : this(entityType, null)
        {
        }

        public DrillDownAttribute(EntityType entityType, Type configurationType)
        {
            EntityType = entityType;
            ConfigurationType = configurationType;
        }

        public EntityType EntityType { get; private set; }

        /// <summary>The class that configures the drill-down; null for the default one.</summary>
        public Type ConfigurationType { get; private set; }
    }
}
