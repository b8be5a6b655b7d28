// Written from its callers in 054 and 039.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.EntityBrowser
{
    /// <summary>Registers the class as the entity browser item of the entities of a type.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public sealed class EntityBrowserItemAttribute : Attribute
    {
        public EntityBrowserItemAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; private set; }
    }
}
