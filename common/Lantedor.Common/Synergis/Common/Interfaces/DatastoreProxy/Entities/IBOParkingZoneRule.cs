// Written from its callers in 045 (a parking rule of a zone).
using System;

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities
{
    public interface IBOParkingZoneRule : IBOParkingDiagnostic
    {
        /// <summary>Free time after the entry.</summary>
        TimeSpan FreeParkingPeriod { get; }
        /// <summary>Time after the free or paid time before the vehicle is in violation.</summary>
        TimeSpan GracePeriod { get; }
        /// <summary>Paid time granted when the pay-by-plate check gives no expiry.</summary>
        TimeSpan DefaultExpirationDelay { get; }
        bool PayByPlateSyncSupport { get; }
        /// <summary>The pay-by-plate permit checked for paid time; empty: none.</summary>
        Guid Permit { get; }
    }
}
