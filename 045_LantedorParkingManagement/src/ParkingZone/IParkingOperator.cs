/*
 * Declares the operator for a single zone, which exposes that zone's parking sessions. It
 * processes license plate reads flagged as entrance or not, resets the inventory, enforces
 * violations for the given session ids and reports statistics. Restore takes a list of sessions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Synergis.Routables.Events;

namespace Lantedor.ParkingManagement.ParkingZone
{
    public interface IParkingOperator : IDisposable
    {
        IBOParkingZone ParkingZone { get; }

        ParkingStatistic GetStatistics();
        IEnumerable<IParkingSession> ParkingSessions { get; }

        Task ProcessReadEventAsync(LprReadEvent lprReadEvent, bool isEntrance);

        Task ResetInventoryAsync();

        Task EnforceViolationsAsync(ICollection<Guid> sessionIds);

        void Restore(IList<IParkingSession> parkingSessions);
    }
}
