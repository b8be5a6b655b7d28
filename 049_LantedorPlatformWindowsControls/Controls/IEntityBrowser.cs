// Written from its caller in 039 (the add-unit dialog fills an entity combo's types through it): what the entity
// browser and its combo have in common, the types browsed with their sub types.
using Lantedor.Synergis.Common.Config;

namespace Lantedor.Platform.Windows.Controls
{
    public interface IEntityBrowser
    {
        /// <summary>The entity types browsed, each with the sub types it is restricted to.</summary>
        EntityTypeCollection EntityTypes { get; }
    }
}
