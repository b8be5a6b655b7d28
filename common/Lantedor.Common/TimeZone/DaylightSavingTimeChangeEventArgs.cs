using System;
namespace Lantedor.TimeZone
{
    /// <summary>Tells that the local clock moved to or from daylight-saving time.</summary>
    public class DaylightSavingTimeChangeEventArgs : EventArgs
    {
    }
}
