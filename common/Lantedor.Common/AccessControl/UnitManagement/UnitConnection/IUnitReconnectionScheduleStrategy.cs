// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using System;

namespace Lantedor.AccessControl.UnitManagement.UnitConnection
{
    /// <summary>How often a unit that is not connected is tried again.</summary>
    public interface IUnitReconnectionScheduleStrategy
    {
        TimeSpan ReconnectionFrequency { get; }
    }
}
