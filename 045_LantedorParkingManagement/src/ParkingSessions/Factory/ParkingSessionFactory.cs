/*
 * Creates ParkingSession objects and gives each one a SessionStateMachine built from the injected
 * rule matcher, PbpSync connection and transition workflow. The first Build makes a new session
 * with a fresh sequential id and starts its state machine in SessionState.Initial. The second
 * Build rebuilds a session from a stored Session, keeping its id, zone, events and state, and
 * attaches a SessionRule for the given rule id. In both overloads isEntry decides whether the
 * vehicle becomes EntryVehicle or ExitVehicle, and the other one stays null.
 */
using System;
using System.Linq;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Extensions;
using Lantedor.ParkingManagement.Helper;
using Lantedor.ParkingManagement.Models;
using Lantedor.ParkingManagement.ParkingSessions.Rule;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.PbpSync;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.ParkingManagement.ParkingSessions.Factory
{
    /// <summary>
    /// The factory to build entries
    /// </summary>
    internal class ParkingSessionFactory : IParkingSessionFactory
    {
        /// <summary>
        /// The transition flow
        /// </summary>
        private readonly ITransitionWorkflow m_transitionWorkflow;

        /// <summary>
        /// Like m_ruleMatcher and m_transitionWorkflow, this is kept only to be passed to
        /// SessionStateMachine.Build for each session.
        /// </summary>
        private readonly IPbpSyncConnection m_pbpSyncConnection;

        private readonly IParkingRuleMatcher m_ruleMatcher;

        /// <summary>
        /// The proxy
        /// </summary>
        private readonly IParkingManagementProxy m_proxy;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParkingSessionFactory"/> class.
        /// </summary>
        /// <param name="transitionWorkflow">The transition flow.</param>
        /// <param name="proxy">The <see cref="IParkingManagementProxy"/>.</param>
        public ParkingSessionFactory(
            IParkingRuleMatcher ruleMatcher,
            ITransitionWorkflow transitionWorkflow,
            IPbpSyncConnection pbpSyncConnection,
            IParkingManagementProxy proxy)
        {
            m_ruleMatcher = ruleMatcher;
            m_transitionWorkflow = transitionWorkflow;
            m_pbpSyncConnection = pbpSyncConnection;
            m_proxy = proxy;
        }

        /// <inheritdoc cref="IParkingSessionFactory.Build"/>
        /// <summary>
        /// Builds the specified parking zone.
        /// </summary>
        /// <param name="parkingZone">The parking zone.</param>
        /// <param name="vehicle">The vehicle.</param>
        /// <param name="isEntry">True if vehicle entry, false if vehicle exit. </param>
        /// <returns>IParkingSession.</returns>
        public IParkingSession Build(IBOParkingZone parkingZone, Vehicle vehicle, bool isEntry = true)
        {
            Guard.ArgumentNotNull(parkingZone, nameof(parkingZone));
            Guard.ArgumentNotNull(vehicle, nameof(vehicle));

            // The id comes from SequentialGuidGenerator, which returns a random Guid when the
            // sequential call fails or rpcrt4.dll is missing. No Rule or Events are set on a newly
            // built session.
            var parkingSession = new ParkingSession
            {
                Id = SequentialGuidGenerator.CreateSequentialId(),
                ParkingZoneId = parkingZone.EntityGuid,
                MaxSessionDuration = parkingZone.MaxInventoryDuration,
                EntryVehicle = isEntry ? vehicle : null,
                ExitVehicle = isEntry ? null : vehicle
            };

            // The state machine is built only after every property is set, because it receives the
            // session object itself.
            parkingSession.StateMachine = SessionStateMachine.Build(
                m_ruleMatcher, m_pbpSyncConnection, m_transitionWorkflow, parkingSession, SessionState.Initial);

            return parkingSession;
        }

        /// <summary>
        /// Build the specific parking session.
        /// </summary>
        public IParkingSession Build(IBOParkingZone parkingZone, Guid ruleId, Session session, Vehicle vehicle, bool isEntry = true)
        {
            Guard.ArgumentNotNull(session, nameof(session));
            Guard.ArgumentNotNull(parkingZone, nameof(parkingZone));
            // Unlike the first overload, this one requires a non-empty ruleId, because the session
            // gets a SessionRule for that id.
            Guard.NotEmptyGuid(ruleId, nameof(ruleId));
            Guard.ArgumentNotNull(vehicle, nameof(vehicle));

            // Id and ZoneId come from the stored session, not from parkingZone, and only
            // MaxSessionDuration is read from the zone. ToList copies Events into a new list, so
            // later additions to this session do not change session.Events.
            var parkingSession = new ParkingSession
            {
                Id = session.Id,
                ParkingZoneId = session.ZoneId,
                MaxSessionDuration = parkingZone.MaxInventoryDuration,
                EntryVehicle = isEntry ? vehicle : null,
                ExitVehicle = isEntry ? null : vehicle,
                Rule = new SessionRule(m_proxy, ruleId),
                Events = session.Events.ToList()
            };

            // The state machine resumes at the stored state, converted with ToSessionState,
            // instead of starting at Initial.
            parkingSession.StateMachine =
                SessionStateMachine.Build(
                    m_ruleMatcher,
                    m_pbpSyncConnection,
                    m_transitionWorkflow,
                    parkingSession,
                    session.State.ToSessionState());

            return parkingSession;
        }
    }
}
