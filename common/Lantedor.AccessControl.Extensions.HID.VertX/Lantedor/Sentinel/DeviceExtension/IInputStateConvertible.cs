/*
 * Lets an event turn itself into input-state entries, given the extension it came from, a UTC
 * timestamp and the list of InputStateLog entries to update.
 */
using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Extensions;
using Lantedor.AccessControl.Extensions.HID.VertX.DataModel.Extension;

namespace Lantedor.Sentinel.DeviceExtension
{
    /// <summary>An event that tells an input's state.</summary>
    public interface IInputStateConvertible
    {
        void UpdateInputState(ExtensionBase extension, DateTime timestampUtc, List<InputStateLog> inputStateLogs);
    }
}
