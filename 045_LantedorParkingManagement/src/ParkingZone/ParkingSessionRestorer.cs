/*
 * Rebuilds in-memory parking sessions for a zone from its active database sessions. RestoreAsync
 * loads the active sessions and fetches their linked reads in one call by distinct read id. It
 * then builds a session through the session factory for each session whose read was found, and
 * keeps only those whose state machine is not Completed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.LicensePlateManagement.Core.Diagnostics;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.ParkingManagement.Database.Domain.Model;
using Lantedor.ParkingManagement.Extensions;
using Lantedor.ParkingManagement.ParkingSessions;
using Lantedor.ParkingManagement.ParkingSessions.Factory;
using Lantedor.ParkingManagement.ParkingSessions.StateMachine;
using Lantedor.ParkingManagement.Services;
using Lantedor.Sentinel.Common.DataSet;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.ParkingManagement.ParkingZone
{
    internal class ParkingSessionRestorer : IParkingSessionRestorer
    {
        private readonly IDatabaseService m_databaseService;
        private readonly ILogger m_logger;
        private readonly IParkingSessionFactory m_parkingSessionFactory;
        private readonly IReadRepository m_readRepository;

        public ParkingSessionRestorer(IDatabaseService databaseService, IParkingSessionFactory parkingSessionFactory, IReadRepository readRepository)
        {
            m_databaseService = databaseService;
            m_parkingSessionFactory = parkingSessionFactory;
            m_readRepository = readRepository;
            m_logger = LoggerFactory.Build(this);
        }

        public async Task<IEnumerable<IParkingSession>> RestoreAsync(IBOParkingZone parkingZone)
        {
            Guard.ArgumentNotNull(parkingZone, nameof(parkingZone));

            // ToList keeps the sessions in memory because they are enumerated twice: once for the
            // read ids and once in the loop below.
            var sessions = (await m_databaseService.GetActiveSessionsAsync(parkingZone.EntityGuid)).ToList();
            var parkingSessions = new List<IParkingSession>();
            // Sessions without a read id are left out, and Distinct makes shared reads requested
            // once; for example, read ids 5, 5 and null yield the single id 5.
            var readsIds = sessions.Where(s => s.SessionReadId.HasValue).Select(s => s.SessionReadId.Value).Distinct();
            var reads = await m_readRepository.GetReadsByIdsAsync(readsIds);
            // A null result stops the restore and returns the empty list, so the zone starts with
            // no sessions. An empty result instead lets the loop run and drop every session.
            if (reads == null)
            {
                m_logger.Error?.Trace("Could not retrieve reads for parking session restoration. Suspending restoration process");
                return parkingSessions;
            }

            // The lookups below match SessionReadId against InternalId, and ToDictionary throws if
            // two reads share an InternalId.
            var readsMap = reads.ToDictionary(read => read.InternalId());
            // Sessions are processed newest first, so the returned list is ordered by descending
            // StartTime.
            foreach (var session in sessions.OrderByDescending(s => s.StartTime))
            {
                // A session without a read id, or whose read was not returned, is only logged and
                // dropped, because the factory needs the vehicle taken from the read.
                if (!session.SessionReadId.HasValue)
                {
                    m_logger.Info?.Trace($"Restoring sessions: missing read ids and read timestamps for session {session.Id}");
                }
                else if (!readsMap.ContainsKey(session.SessionReadId.Value))
                {
                    m_logger.Info?.Trace($"Restoring sessions: read {session.SessionReadId.Value} not found for session {session.Id}");
                }
                else
                {
                    var read = readsMap[session.SessionReadId.Value];
                    // The last argument tells the factory whether the stored session has an entry
                    // read id.
                    var parkingSession = m_parkingSessionFactory.Build(parkingZone, session.RuleId, session, read.ToVehicle(), session.EntryReadInternalId.HasValue);

                    // Completed sessions are still built by the factory so that their state can be
                    // checked, but they are not returned.
                    if (parkingSession.StateMachine.CurrentState == SessionState.Completed)
                    {
                        m_logger.Info?.Trace($"Restoring sessions: Parking session {parkingSession.Id} is already completed.");
                    }
                    else
                    {
                        parkingSessions.Add(parkingSession);
                    }
                }
            }

            return parkingSessions;
        }
    }
}
