using System;

namespace Lantedor.AccessControl.AccessManager
{
    /// <summary>
    /// Lets listeners react when daylight saving time settings change.
    /// </summary>
    public interface IDaylightSavingsTime
    {
        // Summary:
        //     Occurs when something changes regarding daylight savings time.
        event Action Changed;
    }
}
