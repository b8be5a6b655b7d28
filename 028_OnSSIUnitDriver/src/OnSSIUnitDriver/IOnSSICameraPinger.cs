/*
 * Contract for pinging a camera as a CCR iterator, with success reported to a bool callback.
 */
using System.Collections.Generic;
using Microsoft.Ccr.Core;

namespace OnSSIUnitDriver
{
    public delegate void GetPingResponseDelegate(bool success);

    public interface IOnSSICameraPinger
    {
        IEnumerator<ITask> Ping(UnitDriverBase.ResponseMsg responseMsg, OnSSICamera camera, GetPingResponseDelegate returnDelegate);
    }
}
