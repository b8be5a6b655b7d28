using System;

// Written from its callers (the system-status providers of 039, 043 and 054): the states a provider lists its
// entities in, and the one its filter starts on.
namespace Lantedor.Epsilon.SecurityDesk.Pages.SystemStatus.Data
{
    [Flags]
    public enum StatusFilter
    {
        None = 0,
        Running = 1,
        Stopped = 2,
        Offline = 4,
        InUse = 8,
        SignalLost = 16,
        ShowUpEntities = 32,
        ShowDownEntities = 64,
        All = Running | Stopped | Offline | InUse | SignalLost | ShowUpEntities | ShowDownEntities,
    }
}
