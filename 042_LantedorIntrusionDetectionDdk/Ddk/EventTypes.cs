using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>What a panel log entry or a queued change reports.</summary>
    [Flags]
    public enum EventTypes
    {
        None = 0,
        StateChanged = 1,
        BypassedChanged = 2,
        CustomEvent = 4,
        AlarmCanceled = 8,
        Duress = 16,
        Tamper = 32,
        TamperCancel = 64,
        ACFailureOn = 128,
        ACFailureOff = 256,
        BatteryFailureOn = 512,
        BatteryFailureOff = 1024
    }
}
