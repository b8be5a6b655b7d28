using System;
// In 037: a Lantedor.TimeZone namespace in the shared library would hide System.TimeZone from other parts.
namespace Lantedor.TimeZone
{
    /// <summary>Tells that the local clock moved to or from daylight-saving time.</summary>
    public class DaylightSavingTimeChangeEventArgs : EventArgs
    {
    }
}
