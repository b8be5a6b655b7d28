using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An elevator: its floors, cabin reader and cameras.</summary>
    public interface IBOElevator : IBOEntity
    {
        void AddChild(Guid child);
    }
}
