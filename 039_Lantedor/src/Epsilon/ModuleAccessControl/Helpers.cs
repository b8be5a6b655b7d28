/*
 * Looks up devices and access points through the datastore proxy's entity manager to answer two
 * questions: which device in a set matches a device type and a category, and whether a door has a
 * door-lock access point bound to a device. GetDeviceOfType resolves each Guid and applies
 * IsDeviceOfSubType. The Categories constants are the substrings that test looks for in device
 * physical names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Epsilon.ModuleAccessControl
{
    public static class Helpers
    {
        /// <summary>
        /// Category strings are compared against the lowercased physical name, so they must stay
        /// lowercase to ever match.
        /// </summary>
        public class Categories
        {
            public const string DoorMonitor1 = "in 1";
            public const string DoorMonitor2 = "in 3";
            public const string Failure = "failure";
            public const string Reader1 = "#1";
            public const string Reader2 = "#2";
            public const string Rex1 = "in 2";
            public const string Rex2 = "in 4";
            public const string Strike = "strike";
            public const string StrikeRelay1 = "out 1";
            public const string StrikeRelay2 = "out 3";
            public const string Switch = "switch";
            public const string Tamper = "tamper";
        }

        /// <summary>
        /// Returns the first Guid in enumeration order whose entity resolves and matches; if none
        /// matches, FirstOrDefault yields Guid.Empty.
        /// </summary>
        public static Guid GetDeviceOfType(IDatastoreProxy proxy, IEnumerable<Guid> devices, DeviceType deviceType, string category)
        {
            return devices.FirstOrDefault((g) =>
            {
                var device = proxy.EntityManager.GetEntity<IBODevice>(g);

                // Guids that do not resolve to a device are skipped rather than failing the
                // search.
                return device != null && IsDeviceOfSubType(device, deviceType, category);
            });
        }

        public static bool IsDeviceOfSubType(IBODevice boDevice, DeviceType deviceType, string category)
        {
            // The match is a substring test on the lowercased physical name, so the category may
            // appear anywhere in that name.
            if (boDevice != null && boDevice.DeviceType == deviceType && boDevice.PhysicalName.ToLowerInvariant().Contains(category))
                return true;
            return false;
        }

        /// <summary>
        /// Stops at the first child that is a DoorLock access point with a non-empty Device; a door
        /// with no children returns false.
        /// </summary>
        public static bool DoorHasDoorLockWithDevice(IDatastoreProxy proxy, IBODoor boDoor)
        {
            bool found = false;
            foreach (Guid apId in boDoor.Children)
            {
                IBOAccessPoint bOAccessPoint = proxy.EntityManager.GetEntity<IBOAccessPoint>(apId);
                if (bOAccessPoint != null && bOAccessPoint.AccessPointType == AccessPointType.DoorLock && bOAccessPoint.Device != Guid.Empty)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}
