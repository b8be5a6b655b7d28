// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>How an event a unit kept while offline is treated, from its time and the time now.</summary>
    public interface IOfflinePeriodStrategy
    {
        OfflinePeriodType GetOfflinePeriodType(DateTime eventTimestampUtc, DateTime currentTimeUtc, EventType? eventType);
    }
}
