/*
 * Turns each WriteLine into an OnDebugTrace event carrying the unit's Guid and its ResponseParams;
 * with no subscribers the message is dropped.
 */
using System;
using UnitDriverCommon;

namespace UnitDriverBase
{
    public sealed class DebugTraceListener
    {
        public event Action<Guid, ResponseParams> OnDebugTrace;

        public void WriteLine(Guid unitGuid, ResponseParams responseParams)
        {
            SendDebugTrace(unitGuid, responseParams);
        }

        private void SendDebugTrace(Guid unitGuid, ResponseParams responseParams)
        {
            // Copying the delegate first keeps it from becoming null between the check and the
            // call.
            var handler = OnDebugTrace;
            if (handler != null)
                handler(unitGuid, responseParams);
        }
    }
}
