// The client module framework: registers the add-entity wizard of an entity type.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.Wizards
{
    /// <summary>Registers the class as the wizard that creates entities of one type.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
    public sealed class EntityWizardAttribute : Attribute
    {
        public EntityWizardAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; private set; }
    }
}
