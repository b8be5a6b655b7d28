using System;
using System.Collections.Generic;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    /// <summary>An elevator: its floors, cabin reader and cameras.</summary>
    public interface IBOElevator : IBOEntity, IBOSupportCameras, IBOAccessPointGroup
    {
        void AddChild(Guid child);

        // Read and written by 039's elevator pages, contents and drill-downs.
        /// <summary>The floors (access points) of the elevator, in their logical order.</summary>
        List<Guid> GetFloors();
        /// <summary>Adds a floor of that name at the logical order given; the floor's new access point.</summary>
        IBOAccessPoint AddFloor(string name, int logicalOrder);
        void RemoveFloor(Guid floor);
        /// <summary>The reader in the cabin; null when it has none.</summary>
        IBOAccessPoint FetchCabinReader();
        /// <summary>Adds to the list the areas the elevator is a member of.</summary>
        void GetAreas(ref List<Guid> areas);
        /// <summary>The access-control unit that controls the elevator; empty for none.</summary>
        Guid MainUnit { get; set; }
        /// <summary>The units the elevator's floors are wired to.</summary>
        List<Guid> Units { get; }
        /// <summary>The time (seconds) a floor's relay stays on once access is granted.</summary>
        int ElevatorRelayTimeout { get; set; }
        /// <summary>True when a floor in free access is given through the relay's normal (unenergized) output.</summary>
        bool IsFreeAccessOnNormalOutput { get; set; }
        /// <summary>The cameras attached to the elevator: the one list both its bases name (cameras it supports, cameras of the access point group).</summary>
        new List<Guid> Cameras { get; set; }
    }
}
