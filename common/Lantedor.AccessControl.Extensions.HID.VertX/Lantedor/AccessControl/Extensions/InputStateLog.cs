using System;
using Lantedor.AccessControl.Common;

namespace Lantedor.AccessControl.Extensions
{
    /// <summary>An input's state at a time, read from a unit's offline log.</summary>
    public class InputStateLog
    {
        public InputStateLog(string inputUniqueId, InputState state, DateTime timestampUtc)
        {
            InputUniqueId = inputUniqueId;
            State = state;
            TimestampUtc = timestampUtc;
        }

        public string InputUniqueId { get; private set; }

        public InputState State { get; private set; }

        public DateTime TimestampUtc { get; private set; }
    }
}
