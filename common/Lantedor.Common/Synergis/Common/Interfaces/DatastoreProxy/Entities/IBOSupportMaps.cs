// Written from its callers (047's map host and shapes): an entity that holds a map (an area).
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOSupportMaps : IBOEntity
    {
        /// <summary>The map of the entity; empty when it has none.</summary>
        Guid Map { get; }
    }
}
