/*
 * Contract for a coroutine that asks a device for its capabilities, records failure in a response
 * message and exposes what it collected.
 */
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using UnitDriverBase;
using UnitDriverCommon;

namespace ONVIFUnitDriver.CapabilitiesHelpers
{
    internal interface ICapabilitiesRetriever
    {
        RetrievedCapabilities RetrievedCapabilities { get; }
        
        IEnumerator<ITask> RetrieveCapabilities(ResponseMsg responseMsg);
    }
}
