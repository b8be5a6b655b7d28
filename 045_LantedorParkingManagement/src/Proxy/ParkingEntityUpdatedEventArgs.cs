/*
 * Event data that names one parking entity by its Guid, for the proxy's zone added, removed and
 * running-state notifications.
 */
using System;

namespace Lantedor.ParkingManagement.Proxy
{
    public class ParkingEntityUpdatedEventArgs : EventArgs
    {
        public Guid ParkingEntityGuid { get; set; }

        public ParkingEntityUpdatedEventArgs(Guid parkingEntityGuid)
        {
            ParkingEntityGuid = parkingEntityGuid;
        }
    }
}
