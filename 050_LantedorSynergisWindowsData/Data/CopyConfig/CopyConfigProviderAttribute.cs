// Written from its callers in 054 and 039.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Windows.Data.CopyConfig
{
    /// <summary>Registers the class as the copy configuration provider of an entity type.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public sealed class CopyConfigProviderAttribute : Attribute
    {
        public CopyConfigProviderAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; private set; }
    }
}
