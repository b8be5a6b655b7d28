// Written from its implementers in 048 (PatternPopup) and 054.
using System;

namespace Lantedor.Workspace.SharedComponents
{
    /// <summary>A component the workspace shares between the pages of a scope (a popup, a properties pane).</summary>
    public interface ISharedComponent
    {
        string Name { get; }

        /// <summary>Gets the type (id) of the component; the same for all its instances.</summary>
        Guid Type { get; }

        bool IsCreated { get; }

        bool IsInUse { get; }

        /// <summary>Gets whether the component can be shown now.</summary>
        bool IsAvailable { get; }
    }
}
