/*
 * Reports discovery results: completion of discovery commands and of config changes as a
 * ResponseMsg, and discovery events per unit Guid.
 */
using System;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public interface IUnitDriverDiscoveryCallbacks
    {
        void CompleteSendDiscoveryCommand(ResponseMsg responseMsg);
        void CompleteSetDiscoveryConfig(ResponseMsg responseMsg);
        void SendBackDiscoveryEvent(Guid unitGuid, OnDiscoveryEvent eventParams);
    }
}
