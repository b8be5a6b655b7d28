using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Units
{
    /// <summary>
    /// One sub-unit slot on a controller; Type stays null until its devices match one of the board
    /// rules.
    /// </summary>
    public class SubUnitSwap
    {
        /// <summary>
        /// Subunit type.
        /// </summary>
        public SubUnitEnumeration? Type { get; set; }

        /// <summary>
        /// Subunit id.
        /// </summary>
        public int Interface { get; set; }

        /// <summary>
        /// Subunit channel.
        /// </summary>
        public ChannelEnumeration? Channel { get; set; }

        /// <summary>
        /// The device collection associated.
        /// </summary>
        public List<DeviceSwap> DevicesCollection { get; set; }


        /// <summary>
        /// Sets the interface range used to build each channel's slots, so 16 slots per channel.
        /// </summary>
        public static int MinInterfaceId = 0;
        public static int MaxInterfaceId = 15;

        /// <summary>
        /// Count the number of devices.
        /// </summary>
        /// <param name="deviceType">Type to find.</param>
        /// <returns></returns>
        public int CountDevices(DeviceType deviceType)
        {
            return DevicesCollection.Count(device => device.DeviceType == deviceType);
        }

        /// <summary>
        /// Get the subunit type.
        /// </summary>
        /// <returns></returns>
        public SubUnitEnumeration? GetSubUnitType()
        {
            // Rules are checked in order: any door controller makes the sub-unit a V100 even when
            // it also has many outputs or inputs.
            if (CountDevices(DeviceType.DoorController) > 0)
                return SubUnitEnumeration.V100;

            // Exactly four outputs or four inputs is not enough; at least five are needed.
            if (CountDevices(DeviceType.Output) > 4)
                return SubUnitEnumeration.V300;

            if (CountDevices(DeviceType.Input) > 4)
                return SubUnitEnumeration.V200;

            return null;
        }

        /// <summary>
        /// A null result keeps any type already set, so types are only ever assigned and never
        /// cleared here.
        /// </summary>
        public void SetType()
        {
            var type = GetSubUnitType();
            if (type == null)
                return;
            Type = type;
        }

    }
}
