/*
 * Declares the contract for an iterator-based ping of one unit: the caller runs Ping as a CCR task
 * and gets a success flag back through the delegate.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EvdeRix
{
    using System;

    using Microsoft.Ccr.Core;

    using OnvifCommon;
    using OnvifServicesLatest;
    using OnvifServicesLatest.Device;
    using Exception = System.Exception;

    using UnitDriverBase;

    public delegate void GetPingResponseDelegate(bool success);

    public interface IDallabexPinger
    {
        IEnumerator<ITask> Ping(ResponseMsg responseMsg, Guid unitGuid, GetPingResponseDelegate returnDelegate);
    }
}
