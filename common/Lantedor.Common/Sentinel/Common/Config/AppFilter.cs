// Written from its callers (044's Media Gateway, the system status providers of 039, 043 and 054, which name it in
// this namespace).
using System;
using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;

namespace Lantedor.Sentinel.Common.Config
{
    /// <summary>What a connection asks the Directory to keep it informed of: entities (with their data groups), entity types, events.</summary>
    public class AppFilter
    {
        public Dictionary<Guid, ValidFlags> InternalEntityFilter { get; } = new Dictionary<Guid, ValidFlags>();
        public Dictionary<EntityType, ValidFlags> InternalEntityTypeFilter { get; } = new Dictionary<EntityType, ValidFlags>();
        public TEventFilter InternalEventFilter { get; } = new TEventFilter();
    }
}
