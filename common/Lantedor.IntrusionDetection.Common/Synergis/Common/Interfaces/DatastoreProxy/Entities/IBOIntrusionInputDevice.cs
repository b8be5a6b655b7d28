/*
 * Read-only view of an intrusion input device entity on top of IBOEntity, exposing its input and
 * bypass states, its capabilities and whether it runs; implementers supply every value.
 */
using System;
using System.Collections.Generic;
using Lantedor.IntrusionDetection.Common;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Config.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An intrusion unit's input device, as the directory keeps it.</summary>
    public interface IBOIntrusionInputDevice : IBOEntity
    {
        Lantedor.IntrusionDetection.Ddk.InputState InputState { get; }
        BypassedState BypassedState { get; }
        IntrusionInputCapabilities Capabilities { get; }
        bool Running { get; }
    }
}
