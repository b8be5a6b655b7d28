/*
 * Describes a disposable parking session: its id, the zone and rule it belongs to, and the
 * vehicles seen at entry, reentry and exit. It also holds its recorded events, its maximum
 * duration and the state machine that drives it. EntryVehicle is read-only, while the reentry and
 * exit vehicles can be set.
 */
using System;
using System.Collections.Generic;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions.Rule;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;

namespace Lantedor.ParkingManagement.ParkingSessions
{
    public interface IParkingSession : IDisposable
    {
        ISessionStateMachine StateMachine { get; }

        Vehicle EntryVehicle { get; }

        Vehicle ReentryVehicle { get; set; }

        Vehicle ExitVehicle { get; set; }

        Guid ParkingZoneId { get; set; }

        ISessionRule Rule { get; set; }

        Guid Id { get; }

        TimeSpan MaxSessionDuration { get; }

        IList<Event> Events { get; set; }

        string IdentityPlateNumber { get; }
    }
}
