using System;
using System.Collections.Generic;
using System.Windows;
using Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Enumerations;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Epsilon.ModuleAccessControl.UnitSwappers.VertXToSMCUnitSwapper.Units
{
    /// <summary>
    /// Holds one controller's sub-units in a fixed, index-addressed layout; the matching code
    /// relies on list positions, so the fill methods must always rebuild the whole collection
    /// before adding devices.
    /// </summary>
    public class AccessControlUnitSwapBaseClass
    {
        /// <summary>
        /// Sub unit collection of the card.
        /// </summary>
        public List<SubUnitSwap> SubUnitsCollection { get; set; }

        /// <summary>
        /// Unit guid.
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Get the channel match in the SMC card.
        /// </summary>
        /// <param name="v1000Channel"></param>
        /// <param name="smcUnit"></param>
        /// <param name="selectedV1000"></param>
        /// <returns></returns>
        public static ChannelEnumeration? GetChannelMatch(ChannelEnumeration v1000Channel, AccessControlUnitSwapBaseClass smcUnit, AccessControlUnitSwapBaseClass selectedV1000)
        {
            // Channels are tried in A, B, C, D order and the first one whose sub-units line up
            // wins, so an earlier channel always takes priority.
            if (TryAutoComplete(v1000Channel, ChannelEnumeration.A, smcUnit, selectedV1000))
                return ChannelEnumeration.A;

            if (TryAutoComplete(v1000Channel, ChannelEnumeration.B, smcUnit, selectedV1000))
                return ChannelEnumeration.B;

            if (TryAutoComplete(v1000Channel, ChannelEnumeration.C, smcUnit, selectedV1000))
                return ChannelEnumeration.C;

            if (TryAutoComplete(v1000Channel, ChannelEnumeration.D, smcUnit, selectedV1000))
                return ChannelEnumeration.D;

            return null;
        }

        /// <summary>
        /// Get the channel match in the SMC card
        /// </summary>
        /// <param name="v1000Channel"></param>
        /// <param name="smcUnit"></param>
        /// <param name="selectedV1000"></param>
        /// <returns></returns>
        public static ChannelEnumeration? GetChannelMatch(ChannelEnumeration v1000Channel, AccessControlUnitSwapBaseClass smcUnit, AccessControlUnitSwapBaseClass selectedV1000, ChannelEnumeration? channelA)
        {
            // Same search as the overload above, but skips the channel already given to another
            // old channel, so two channels are never matched to the same slot.
            if (TryAutoComplete(v1000Channel, ChannelEnumeration.A, smcUnit, selectedV1000))
                if (ChannelEnumeration.A != channelA)
                    return ChannelEnumeration.A;

            if (TryAutoComplete(v1000Channel, ChannelEnumeration.B, smcUnit, selectedV1000))
                if (ChannelEnumeration.B != channelA)
                    return ChannelEnumeration.B;

            if (TryAutoComplete(v1000Channel, ChannelEnumeration.C, smcUnit, selectedV1000))
                if (ChannelEnumeration.C != channelA)
                    return ChannelEnumeration.C;

            if (TryAutoComplete(v1000Channel, ChannelEnumeration.D, smcUnit, selectedV1000))
                if (ChannelEnumeration.D != channelA)
                    return ChannelEnumeration.D;

            return null;
        }

        /// <summary>
        /// Check if an smc card match for the selected V1000 card already.
        /// </summary>
        /// <param name="v1000Channel">V1000 card channel to verify.</param>
        /// <param name="smcChannel">SMC card channel to verify.</param>
        /// <param name="smcUnit">SMC unit we are trying to match.</param>
        /// <param name="selectedV1000">V1000 selected in the treewiew.</param>
        /// <returns></returns>
        public static bool TryAutoComplete(ChannelEnumeration v1000Channel, ChannelEnumeration smcChannel, AccessControlUnitSwapBaseClass smcUnit, AccessControlUnitSwapBaseClass selectedV1000)
        {
            // With no selection on either side there is nothing to compare, so no match is
            // reported.
            if (selectedV1000 == null || smcUnit == null)
                return false;

            var success = true;
            bool found = false;
            // A single mismatching sub-unit fails the whole channel; the loop stops at the first
            // one.
            foreach (var unitSwapSu in selectedV1000.SubUnitsCollection)
            {
                switch (v1000Channel)
                {
                    // For old channel A only interfaces 0-15 are compared, and for channel B only
                    // interfaces from the B value upward; other channels compare every sub-unit.
                    case ChannelEnumeration.A:
                        if (unitSwapSu.Interface > 15)
                            continue;
                        break;
                    case ChannelEnumeration.B:
                        if (unitSwapSu.Interface < (int)v1000Channel)
                            continue;
                        break;
                }
                // The new channel's enum value is added to the index as an offset into the new
                // controller's list.
                int smcIndex = (int)smcChannel;

                // Position within a 16-slot block picks the partner sub-unit; for example the old
                // sub-unit at list index 18 with offset 0 is compared with new index 2, and
                // interfaces must agree modulo 16.
                if (unitSwapSu.Interface % 16 != smcUnit.SubUnitsCollection[selectedV1000.SubUnitsCollection.IndexOf(unitSwapSu) % 16 + smcIndex].Interface % 16)
                {
                    success = false;
                    break;
                }

                // Types must be equal, and two untyped sub-units count as equal but do not count
                // as a real match on their own.
                if (unitSwapSu.Type == smcUnit.SubUnitsCollection[selectedV1000.SubUnitsCollection.IndexOf(unitSwapSu) % 16 + smcIndex].Type)
                {
                    if (unitSwapSu.Type != null)
                        found = true;
                }
                else
                {
                    success = false;
                    break;
                }
            }

            // A channel where every compared pair is untyped would pass trivially, so at least one
            // typed pair is required.
            if (success && !found)
                return false;

            return success;
        }

        /// <summary>
        /// Get if a channel is associated with a unit (Used in SMC Units only).
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="channel">Channel type.</param>
        /// <returns></returns>
        public static bool UnitHasSubunit(AccessControlUnitSwapBaseClass unit, ChannelEnumeration channel)
        {
            // List positions 0-15 count as channel A and 16-31 as channel B; for channels C and
            // D this always returns false.
            for (int i = 0; i < unit.SubUnitsCollection.Count; i++)
            {
                var subunit = unit.SubUnitsCollection[i];
                switch (channel)
                {
                    case ChannelEnumeration.A:
                        // Only typed sub-units count, so a slot holding devices that never reached
                        // a type threshold is treated as empty.
                        if (i < 16 && subunit.Type != null)
                        {
                            return true;
                        }
                        break;
                    case ChannelEnumeration.B:
                        if (i >= 16 && i < 32 && subunit.Type != null)
                            return true;
                        break;
                }
            }
            return false;
        }

        /// <summary>
        /// Get the interface ID for a boDevice.
        /// </summary>
        /// <param name="deviceGuid">Guid of the device to verify.</param>
        /// <returns></returns>
        public int GetInterfaceForDeviceGuid(Guid deviceGuid)
        {
            // Returns the first sub-unit that holds the device, or -1 when no sub-unit holds it.
            foreach (var subunit in this.SubUnitsCollection)
            {
                foreach (var device in subunit.DevicesCollection)
                {
                    if (device.BoDevice.EntityGuid == deviceGuid)
                        return subunit.Interface;
                }
            }
            return -1;
        }
        /// <summary>
        /// Get position for the device guid.
        /// </summary>
        /// <param name="deviceGuid">Guid of the device to verify.</param>
        /// <returns></returns>
        public int GetPositionForDeviceGuid(Guid deviceGuid)
        {
            // Returns -1 when the device is not found; a found device placed without a parsed
            // index reports position 0.
            foreach (var subunit in this.SubUnitsCollection)
            {
                foreach (var device in subunit.DevicesCollection)
                {
                    if (device.BoDevice.EntityGuid == deviceGuid)
                        return device.Position;
                }
            }
            return -1;
        }

        /// <summary>
        /// Get the type for device guid.
        /// </summary>
        /// <param name="deviceGuid">Device guid to look for.</param>
        /// <returns></returns>
        public DeviceType? GetDeviceTypeForDeviceGuid(Guid deviceGuid)
        {
            foreach (var subunit in this.SubUnitsCollection)
            {
                foreach (var device in subunit.DevicesCollection)
                {
                    if (device.BoDevice.EntityGuid == deviceGuid)
                        return device.DeviceType;
                }
            }
            return null;
        }

        /// <summary>
        /// Get the channel for associated device GUID.
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <returns></returns>
        public ChannelEnumeration? GetChannelForDeviceGuid(Guid deviceGuid)
        {
            // Channel is taken from the interface number rather than the Channel property, using
            // the same 16 boundary as UnitHasSubunit.
            foreach (var subunit in this.SubUnitsCollection)
            {
                foreach (var device in subunit.DevicesCollection)
                {
                    if (device.BoDevice.EntityGuid == deviceGuid)
                        return subunit.Interface < 16 ? ChannelEnumeration.A : ChannelEnumeration.B;
                }
            }
            return null;
        }

    }
}
