// The client module framework: registers a Config Tool tab of an entity type.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Configurations
{
    /// <summary>Registers the class as a configuration tab of the entities of one type.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class EntityConfigurationSubPageAttribute : Attribute
    {
        public EntityConfigurationSubPageAttribute(EntityType entityType)
        {
            EntityType = entityType;
            EntityTypes = new[] { entityType };
        }

        /// <summary>Registers the tab for the entities of several types (054's camera association tab).</summary>
        public EntityConfigurationSubPageAttribute(params EntityType[] entityTypes)
            : this(entityTypes.Length > 0 ? entityTypes[0] : EntityType.None)
        {
            EntityTypes = entityTypes;
        }

        public EntityType EntityType { get; private set; }

        /// <summary>Gets every entity type the tab is registered for.</summary>
        public EntityType[] EntityTypes { get; private set; }
    }
}
