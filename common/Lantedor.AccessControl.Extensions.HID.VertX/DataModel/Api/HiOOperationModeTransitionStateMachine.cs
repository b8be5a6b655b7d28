/*
 * Reads a bus's operation mode by sending message 0070 and changes it with message 0071, through
 * the API object given at construction. CurrentMode asks the unit on every read, so TransitionTo
 * and the wait loop each cost at least one round trip per check. They always see the unit's
 * present state, never a cached one.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Lantedor.AccessControl.Extensions.HID.VertX.Common.Enumerations.Interfaces;

namespace Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Api
{
    /// <summary>Reads and changes the operation mode of an Edge Evo's Hi-O bus (messages 0070 and 0071).</summary>
    public class HiOOperationModeTransitionStateMachine
    {
        public class HiOOperationModeTransitionResult
        {
            public HiOOperationModeTransitionResult(HiOOperationMode from, HiOOperationMode to, bool success)
            {
                From = from;
                To = to;
                Success = success;
            }

            public HiOOperationMode From { get; private set; }

            public HiOOperationMode To { get; private set; }

            public bool Success { get; private set; }
        }

        private readonly VertXApiBase m_api;

        public HiOOperationModeTransitionStateMachine(VertXApiBase api)
        {
            m_api = api;
        }

        public HiOOperationMode CurrentMode
        {
            get
            {
                var response = m_api.Call("0070");
                int mode;
                // Takes the number in the second response field. An invalid response, a single
                // field, a non-number or a number outside the enumeration all give Unknown.
                return response.IsValid && response.Fields.Length > 1 && int.TryParse(response.Fields[1], out mode) && Enum.IsDefined(typeof(HiOOperationMode), mode)
                    ? (HiOOperationMode)mode
                    : HiOOperationMode.Unknown;
            }
        }

        /// <summary>Polls the mode once a second until it is known, for at most the timeout.</summary>
        public bool WaitForModeToBecomeValid(TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            // The deadline is checked only after an Unknown read, so a zero timeout still reads
            // once and returns true if the mode is known. The total wait can overrun by up to a
            // second plus one call.
            while (CurrentMode == HiOOperationMode.Unknown)
            {
                if (watch.Elapsed >= timeout)
                    return false;
                Thread.Sleep(1000);
            }
            return true;
        }

        public bool TransitionTo(HiOOperationMode mode, out HiOOperationModeTransitionResult result)
        {
            var from = CurrentMode;
            // When the unit is already in the wanted mode, nothing is sent. Otherwise success
            // needs both a valid reply to 0071 and a fresh read showing the new mode, since &&
            // binds before ||.
            var success = from == mode || m_api.Call("0071", (int)mode).IsValid && CurrentMode == mode;
            result = new HiOOperationModeTransitionResult(from, mode, success);
            return success;
        }
    }
}
