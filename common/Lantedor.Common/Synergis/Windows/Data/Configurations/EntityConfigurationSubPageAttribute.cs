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
        }

        public EntityType EntityType { get; private set; }
    }
}
