// Written from its callers in 054 (the option pages raise it when the user changes a setting).
using System;

namespace Lantedor.Workspace.Options
{
    /// <summary>Raised by an option page whose settings the user changed.</summary>
    public class ModifiedEventsArgs : EventArgs
    {
    }
}
