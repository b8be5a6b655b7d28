using System;
using System.Linq;
using UnitDriverCommon;

namespace UnitDriverBase
{
    /// <summary>
    /// This interface defines what kind of callbacks the driver expects to receive
    /// from its environment, used to "send back" events, errors and statuses.
    /// </summary>
    public interface IUnitDriverCallbacks
    {
        /// <summary>
        /// Each event and error is tied to a unit guid; a status carries its own response message.
        /// </summary>
        void SendBackEvent(Guid unitGuid, OnEvent eventParams);
        void SendBackError(Guid unitGuid, ResponseParams responseParams);
        void SendBackStatus(ResponseMsg responseMsg);
    }
}
