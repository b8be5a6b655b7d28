using System;
using System.Collections.Generic;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Database.Repository;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions.Rule;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;

namespace Lantedor.ParkingManagement.ParkingSessions
{
    /// <summary>
    /// Represents a <see cref="IParkingSession"/>
    /// </summary>
    internal class ParkingSession : IParkingSession
    {
        #region Properties

        /// <summary>
        /// Gets or sets the entry vehicle.
        /// </summary>
        public Vehicle EntryVehicle { get; set; }

        /// <summary>
        /// Gets or sets the list of events.
        /// </summary>
        public IList<Event> Events { get; set; }

        /// <summary>
        /// Gets or sets the exit vehicle.
        /// </summary>
        public Vehicle ExitVehicle { get; set; }

        /// <summary>
        /// Gets or sets the session identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the maximum duration of a session.
        /// This information is provided by the <see cref="Rule"/>, which itself is dependent on the parking zone
        /// where the session occurs.
        /// </summary>
        public TimeSpan MaxSessionDuration { get; set; }

        /// <summary>
        /// Gets or sets the parking zone identifier.
        /// </summary>
        public Guid ParkingZoneId { get; set; }

        /// <summary>
        /// Gets or sets the re-entry vehicle information.
        /// </summary>
        public Vehicle ReentryVehicle { get; set; }

        /// <summary>
        /// Gets or sets the parking rule.
        /// </summary>
        public ISessionRule Rule { get; set; }

        /// <summary>
        /// Gets or sets the state machine.
        /// </summary>
        public ISessionStateMachine StateMachine { get; set; }

        /// <summary>
        /// Prefers the entry plate; an exit-only session falls back to the exit plate. If both
        /// vehicles are null, this throws.
        /// </summary>
        public string IdentityPlateNumber => EntryVehicle == null ? ExitVehicle.PlateNumber : EntryVehicle.PlateNumber;

        #endregion
        private bool m_isDisposed;

        public ParkingSession()
        {
            // Starts with an empty list so transitions can append events without a null check.
            Events = new List<Event>();
        }

        public void Dispose()
        {
            if (m_isDisposed)
            {
                return;
            }

            m_isDisposed = true;
            // The state machine may not be set yet, so it is disposed only when present.
            StateMachine?.Dispose();
        }

        public override string ToString()
        {
            return $"Id:{Id} - Plate:{IdentityPlateNumber} - Rule:{Rule?.Name} - " +
                   $"State:{StateMachine?.CurrentState}";
        }
    }
}
