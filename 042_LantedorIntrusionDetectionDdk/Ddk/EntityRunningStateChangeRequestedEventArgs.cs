using System;

namespace Lantedor.IntrusionDetection.Ddk
{
    /// <summary>A panel asks the role to change the running state of one of its entities.</summary>
    public class EntityRunningStateChangeRequestedEventArgs : EventArgs
    {
    }
}
