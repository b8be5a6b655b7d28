// Written from its callers in 039, 043 and 054: the unit swap and the peripherals pages list the devices of a unit.
using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An entity that has devices (inputs, outputs, readers): a unit.</summary>
    public interface IBOSupportDevices : IBOEntity
    {
        /// <summary>The unit's devices (inputs and outputs).</summary>
        IEnumerable<Guid> Devices { get; }
        /// <summary>The devices on the unit itself, not on its interface modules (039's unit swap and door hardware tab).</summary>
        IEnumerable<Guid> UnitOnlyDevices { get; }
    }
}
