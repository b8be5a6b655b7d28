// Written from its callers in 039 (the VertX to SMC unit swap reads a unit's devices through it): an entity that has
// devices (inputs, outputs, readers) under it.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOSupportDevices
    {
        IEnumerable<Guid> Devices { get; }
    }
}
