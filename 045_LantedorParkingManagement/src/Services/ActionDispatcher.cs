/*
 * Routes platform actions to the parking zone logic. DispatchAsync checks through the parking
 * management proxy that the recipient zone is owned here, records an activity-trail entry through
 * the same proxy, then awaits the parkings manager; the bool result tells whether the action was
 * handled.
 */
namespace Lantedor.ParkingManagement.Services
{
    using System.Threading.Tasks;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.LicensePlateManagement.Core.Diagnostics;
    using Lantedor.ParkingManagement.ParkingZone;
    using Lantedor.ParkingManagement.Proxy;
    using Lantedor.Synergis.Common.Enumerations;
    using Lantedor.Synergis.Routables.Actions;

    /// <summary>
    /// Action dispatcher implementation to handle actions received from the Lantedor platform
    /// </summary>
    public class ActionDispatcher : IActionDispatcher
    {
        private readonly ILogger m_logger;
        private readonly IParkingsManager m_parkingsManager;
        private readonly IParkingManagementProxy m_pmProxy;

        /// <summary>
        /// Lets repeated Dispose calls return at once, so the logger is disposed a single time.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Initializes a new instance of the <see cref="ActionDispatcher"/> class.
        /// </summary>
        /// <param name="pmProxy">The proxy for the parking management</param>
        /// <param name="parkingsManager">Parkings manager which handle events request from the zone plugins</param>
        public ActionDispatcher(
            IParkingManagementProxy pmProxy,
            IParkingsManager parkingsManager)
        {
            m_logger = LoggerFactory.Build(this);

            m_pmProxy = pmProxy;
            m_parkingsManager = parkingsManager;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }

            m_disposed = true;

            m_logger.Dispose();
        }

        /// <summary>
        /// Returns false for an unknown zone, an unsupported action type or a mismatched action
        /// class, and true once the manager call completes. Exceptions from the manager are not
        /// caught here and reach the caller.
        /// </summary>
        public async Task<bool> DispatchAsync(Action action)
        {
            Guard.ArgumentNotNull(action, nameof(action));

            // A null proxy means the zone is not owned here, so the action is dropped before any
            // trail entry is written.
            var parkingZoneProxy = m_pmProxy.GetOwnedParkingZone(action.Recipient);
            if (parkingZoneProxy == null)
            {
                m_logger.TraceInformation($"Action is ignored because the action recipient(Parking zone '{action.Recipient}') is unknown");
                return false;
            }

            // The action is attributed to the source event's entity, or to the current user when
            // there is no source event or no entity.
            var initiatorId = action.SourceEvent?.SourceEntity ?? m_pmProxy.CurrentUserGuid;
            switch (action.ActionType)
            {
                case ActionType.ResetParkingZoneInventory:
                    {
                        // The entry is logged before the reset is awaited, so the request is
                        // recorded even if the reset fails.
                        m_pmProxy.LogParkingZoneActivityTrail(action.Recipient, initiatorId, ActivityType.ResetRequested, (int)ParkingManagementActivitySubType.InventoryResetRequested);

                        await m_parkingsManager.ResetInventoryAsync(action.Recipient);
                        return true;
                    }

                case ActionType.EnforceInLotViolation:
                    {
                        // Session ids exist only on the concrete EnforceInLotViolationAction, so
                        // an action of another class that carries this type is rejected.
                        if (!(action is EnforceInLotViolationAction enforceAction))
                        {
                            return false;
                        }

                        m_pmProxy.LogParkingZoneActivityTrail(action.Recipient, initiatorId, ActivityType.EnforceRequested, (int)ParkingManagementActivitySubType.EnforcementRequested);

                        await m_parkingsManager.EnforceViolationsAsync(action.Recipient, enforceAction.SessionIds);
                        return true;
                    }

                default:
                    return false;
            }
        }
    }
}
