// Written from its callers in 040 (the filter of a report that the report pane shows first).
using System;

namespace Lantedor.Synergis.Reporting
{
    /// <summary>Marks the report filter the report pane opens on.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class DefaultFilterAttribute : Attribute
    {
    }
}
