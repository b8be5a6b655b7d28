/*
 * Declares how a parking session is created for a zone and a vehicle. The second overload also
 * takes a rule id and a stored Session. Both overloads default isEntry to true.
 */
using System;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Models;

namespace Lantedor.ParkingManagement.ParkingSessions.Factory
{
    public interface IParkingSessionFactory
    {
        IParkingSession Build(IBOParkingZone parkingZone, Vehicle vehicle, bool isEntry = true);

        IParkingSession Build(IBOParkingZone parkingZone, Guid ruleId, Session session, Vehicle vehicle, bool isEntry = true);
    }
}
