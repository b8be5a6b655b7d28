using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Common;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>An input (kind 6) or output (kind 7) of an interface board that changed: "...;interface;0;event;state".</summary>
    public class IOEventLogMessage : EventLogMessage, IIOEventNumber, IInputStateConvertible
    {
        public IOEventLogMessage(string[] fields)
            : base(fields)
        {
        }

        public bool IsInput => Fields[4] == "6";

        public byte InterfaceId => byte.Parse(Fields[9]);

        /// <summary>1000 + input, 2000 + output: the number the IO linker's zone mappings name.</summary>
        public int IOEventNumber => int.Parse(Fields[11]);

        public bool Active => Fields[12] == "1";

        public override bool QualifiesAsOfflineLog => true;

        public void UpdateInputState(ExtensionBase extension, DateTime timestampUtc, List<InputStateLog> inputStateLogs)
        {
            if (!IsInput)
                return;
            inputStateLogs.Add(new InputStateLog("Input_" + InterfaceId + "_" + (IOEventNumber - 1000), Active ? InputState.Active : InputState.Normal, timestampUtc));
        }
    }
}
