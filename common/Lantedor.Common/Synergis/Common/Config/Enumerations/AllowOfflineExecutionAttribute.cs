// Written from its callers in 054 and 039 (commands that run while the workspace is not connected).
using System;

namespace Lantedor.Synergis.Common.Config.Enumerations
{
    /// <summary>Marks a command that the workspace may run while it is not connected to the Directory.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class AllowOfflineExecutionAttribute : Attribute
    {
    }
}
