// Written from its callers in 037 (the Access Manager freezes its entity updater while it processes a batch of events).
using System;

namespace Lantedor.AccessControl.DirectoryProxyBridge.Interfaces
{
    /// <summary>Something whose commits can be held back for a while, for one or more reasons.</summary>
    public interface IFreezable
    {
        void Freeze(Guid reasonId, string reason);

        void Thaw(Guid reasonId);
    }
}
