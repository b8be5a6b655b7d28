// Written from its callers in 049 (EntityBrowserPopup's drag data, EntityBrowser).
using System;

namespace Lantedor.Synergis.Common.Interfaces.Entities
{
    /// <summary>
    /// Something shown for an entity (an item of a browser or a list), known by the entity's id.
    /// </summary>
    public interface IEntityItem
    {
        /// <summary>Gets the id of the entity.</summary>
        Guid Guid { get; }

        /// <summary>Gets the type of the entity (054's tailing panel takes the types it tails).</summary>
        Lantedor.Synergis.Common.Enumerations.EntityType Type { get; }
    }
}
