// Written from its callers in 054 (the video unit's peripherals page lists the unit's devices, enabled or not, and
// enables or disables them on a copy it writes back).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Synergis.Common.Interfaces.Unit
{
    /// <summary>A device of a unit (an input, an output, a serial port) as the unit lists it, with or without its entity.</summary>
    public interface IUnitDeviceInfo : ICloneable
    {
        Guid Id { get; }
        string Name { get; set; }
        DeviceType Type { get; }
        bool IsEnabled { get; set; }
        /// <summary>True when the user may enable or disable the device.</summary>
        bool IsEnableable { get; set; }
    }
}
