// Written from its subclass (AccessControlUnit): a map item standing for a unit, with the entities
// attached to it.
using System;
using System.Collections.Generic;
using Lantedor.Platform.Maps.MapObjects;

namespace Lantedor.Platform.Maps.Items
{
    public abstract class Unit : EntityMapItem
    {
        protected List<Guid> m_linkedEntities = new List<Guid>();

        protected Unit()
        {
        }

        protected Unit(Guid entityId)
            : base(entityId)
        {
        }

        protected Unit(MOUnit mapObject)
            : base(mapObject)
        {
        }
    }
}
