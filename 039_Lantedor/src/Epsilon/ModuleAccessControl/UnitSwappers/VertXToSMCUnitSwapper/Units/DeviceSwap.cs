using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Units
{
    /// <summary>
    /// One device placed in a sub-unit, with the slot index parsed from its configuration.
    /// </summary>
    public class DeviceSwap
    {
        /// <summary>
        /// Device type.
        /// </summary>
        public DeviceType? DeviceType { get; set; }

        /// <summary>
        /// Associated bo device.
        /// </summary>
        public IBODevice BoDevice { get; set; }

        /// <summary>
        /// Associated device position in the sub unit.
        /// </summary>
        public int Position { get; set; }
    }
}
