using System;
using Lantedor.IntrusionDetection.Common.Enumerations;
using Lantedor.Sentinel.DSProxy.BO;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.Proxy.BO
{
    /// <summary>The directory proxy's business object of an intrusion unit's input; the proxy makes the concrete ones.</summary>
    public abstract class TBOIntrusionUnitInput : TBOEntity, IBOIntrusionInputDevice
    {
        public abstract Lantedor.IntrusionDetection.Ddk.InputState InputState { get; }
        public abstract BypassedState BypassedState { get; }
        public abstract IntrusionInputCapabilities Capabilities { get; }
        public abstract bool Running { get; }
        public abstract InputAlarmState AlarmState { get; }
        /// <summary>The intrusion unit the input is on.</summary>
        public abstract Guid PhysicalParent { get; }
    }
}
