using System;

namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    /// <summary>The actions the Directory routes to the role.</summary>
    public interface IProxyActionSource
    {
        event Action<Lantedor.Synergis.Routables.Actions.Action> ActionReceived;
    }
}
