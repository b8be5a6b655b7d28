// Written from its implementers in 037 (the Access Manager's strategies, which its unit management consults).
using System;
using System.Threading;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.AccessControl.UnitManagement
{
    /// <summary>How long an attempt to connect a unit may last: its token is cancelled when the time is up.</summary>
    public interface IUnitConnectionDurationStrategy
    {
        CancellationTokenSource GetCancellationToken(Guid unitGuid, IUnitConnectionInfo info);
    }
}
