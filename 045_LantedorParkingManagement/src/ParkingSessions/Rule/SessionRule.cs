using System;
using Lantedor.ParkingManagement.Proxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.ParkingManagement.ParkingSessions.Rule
{
    /// <inheritdoc />
    public class SessionRule : ISessionRule
    {
        /// <inheritdoc />
        public bool HasParkingZoneRuleAssigned { get; }

        /// <inheritdoc />
        public bool ParkingZoneRuleRemoved => !HasParkingZoneRuleAssigned && ParkingZoneRuleId != Guid.Empty;

        /// <inheritdoc />
        public TimeSpan GracePeriod { get; }

        /// <inheritdoc />
        public TimeSpan ConvenienceTime { get; }

        /// <inheritdoc />
        public bool UsePbp { get; }

        /// <inheritdoc />
        public TimeSpan DefaultExpirationDelay { get; }

        /// <inheritdoc />
        public Guid PbPPermitId { get; }

        /// <inheritdoc />
        public Guid ParkingZoneRuleId { get; }

        /// <inheritdoc />
        public string Name { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionRule"/> class.
        /// </summary>
        /// <param name="parkingZoneRule">The parking zone rule.</param>
        public SessionRule(IBOParkingZoneRule parkingZoneRule)
            : this(parkingZoneRule, parkingZoneRule?.EntityGuid ?? Guid.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SessionRule"/> class.
        /// </summary>
        /// <param name="proxy">The parking management proxy.</param>
        /// <param name="ruleId">The rule identifier.</param>
        public SessionRule(IParkingManagementProxy proxy, Guid ruleId)
            : this(proxy?.GetParkingZoneRule(ruleId), ruleId)
        {
        }

        /// <summary>
        /// Both public constructors funnel here, so the rule id is recorded even when no zone rule
        /// object could be resolved; a null rule with a non-empty id is what makes
        /// ParkingZoneRuleRemoved true.
        /// </summary>
        private SessionRule(IBOParkingZoneRule parkingZoneRule, Guid ruleId)
        {
            // A null rule leaves the assigned flag false; with ruleId Guid.Empty this reads as "no
            // rule" rather than "removed".
            HasParkingZoneRuleAssigned = parkingZoneRule != null;
            ParkingZoneRuleId = ruleId;

            // Without a rule, the time spans stay TimeSpan.Zero, UsePbp stays false, PbPPermitId
            // stays Guid.Empty and Name stays null, so callers must check
            // HasParkingZoneRuleAssigned before relying on them.
            if (parkingZoneRule == null)
            {
                return;
            }

            GracePeriod = parkingZoneRule.GracePeriod;
            // The zone rule's free parking period is exposed here under the name ConvenienceTime.
            ConvenienceTime = parkingZoneRule.FreeParkingPeriod;
            DefaultExpirationDelay = parkingZoneRule.DefaultExpirationDelay;
            UsePbp = parkingZoneRule.PayByPlateSyncSupport;
            PbPPermitId = parkingZoneRule.Permit;
            Name = parkingZoneRule.Name;
        }
    }
}
