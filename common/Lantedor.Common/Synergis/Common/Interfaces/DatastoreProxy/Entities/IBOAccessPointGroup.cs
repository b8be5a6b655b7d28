using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An access point group (a door, an elevator, an area, a zone): the access points, units and cameras it gathers.</summary>
    public interface IBOAccessPointGroup : IBOEntity
    {
        void AddChild(Guid child);
    }
}
