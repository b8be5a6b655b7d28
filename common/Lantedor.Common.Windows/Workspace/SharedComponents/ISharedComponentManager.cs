// Written from its callers in 048 (TileLayout).
using System;
using System.Collections.Generic;

namespace Lantedor.Workspace.SharedComponents
{
    /// <summary>The shared components of a monitor, by type.</summary>
    public interface ISharedComponentManager
    {
        /// <summary>Gets the components of the type; empty when there are none.</summary>
        IEnumerable<ISharedComponent> this[Guid type] { get; }
    }
}
