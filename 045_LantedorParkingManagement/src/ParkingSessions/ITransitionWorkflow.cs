/*
 * Declares one asynchronous step that moves a session to a destination state for a trigger and
 * returns the resulting Event. The expiration time and the XML attribute go along with it, and the
 * expiration may be null.
 */
using System;
using System.Threading.Tasks;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;

namespace Lantedor.ParkingManagement.ParkingSessions
{
    public interface ITransitionWorkflow : IDisposable
    {
        Task<Event> ProcessAsync(
            IParkingSession session,
            SessionState destination,
            SessionTrigger trigger,
            DateTime timestampUtc,
            DateTime? expirationUtc,
            string xmlAttribute);
    }
}
