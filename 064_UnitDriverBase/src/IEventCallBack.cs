/*
 * Receives a unit's internal events, together with an HttpListenerRequest, and its internal errors
 * as ResponseParams.
 */
using System;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public interface IEventCallBack
    {
        void OnInternalEvent(Guid unitGuid, string eventString, System.Net.HttpListenerRequest eventRequest);

        void OnInternalError(Guid unitGuid, ResponseParams responseParams);
    }
}
