using System;

// Written from its caller in 049 (License/LicenseExpirationCtl, which waits for the workspace's Initialized event).
namespace Lantedor.Workspace
{
    /// <summary>The data of a workspace's Initialized event: the host has loaded its modules and services.</summary>
    public class InitializedEventArgs : EventArgs
    {
    }
}
