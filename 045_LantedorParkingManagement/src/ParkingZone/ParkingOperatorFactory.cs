/*
 * Creates a parking operator for one parking zone. The constructor only stores the shared
 * services. BuildAsync passes the matcher, session factory, event, database and configuration
 * services to a new ParkingOperator, then loads the zone's restored sessions into it before
 * returning it.
 */
using System.Linq;
using System.Threading.Tasks;
using Lantedor.LicensePlateManagement.DataSet;
using Lantedor.ParkingManagement.Configuration;
using Lantedor.ParkingManagement.Matching;
using Lantedor.ParkingManagement.ParkingSessions.Factory;
using Lantedor.ParkingManagement.Services;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.ParkingManagement.ParkingZone
{
    internal class ParkingOperatorFactory : IParkingOperatorFactory
    {
        private readonly ILevenshteinDistanceMatcher m_matcher;
        private readonly IParkingSessionFactory m_parkingSessionFactory;
        private readonly IParkingZoneEventsService m_eventService;
        private readonly IDatabaseService m_databaseService;
        private readonly IParkingSessionRestorer m_parkingSessionRestorer;
        private readonly IConfigurationManager m_configurationManager;

        public ParkingOperatorFactory(ILevenshteinDistanceMatcher matcher, IParkingSessionFactory parkingSessionFactory, IParkingZoneEventsService eventService, IDatabaseService databaseService, IParkingSessionRestorer parkingSessionRestorer, IConfigurationManager configurationManager)
        {
            m_matcher = matcher;
            m_parkingSessionFactory = parkingSessionFactory;
            m_eventService = eventService;
            m_databaseService = databaseService;
            m_parkingSessionRestorer = parkingSessionRestorer;
            m_configurationManager = configurationManager;
        }

        public async Task<IParkingOperator> BuildAsync(IBOParkingZone parkingZone)
        {
            Guard.ArgumentNotNull(parkingZone, nameof(parkingZone));
            var parkingOperator = new ParkingOperator(parkingZone, m_matcher, m_parkingSessionFactory, m_eventService, m_databaseService, m_configurationManager);
            // The operator already exists here but holds no sessions until Restore runs, and
            // callers only receive it after that.
            var parkingSessions = await m_parkingSessionRestorer.RestoreAsync(parkingZone);
            // ToList turns the restored sequence into a list for Restore, even when the restorer
            // returns a lazily evaluated sequence.
            parkingOperator.Restore(parkingSessions.ToList());
            return parkingOperator;
        }
    }
}
