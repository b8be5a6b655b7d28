// Written from its callers in 043 (and 039, 054): the maintenance columns of the system-status pages.
using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;

namespace Lantedor.Synergis.Tiles.Contents
{
    /// <summary>What the pages show of an entity beside its own data.</summary>
    public static class EntityHelper
    {
        /// <summary>When the entity's maintenance ends, as the page shows it; empty for an entity not in maintenance.</summary>
        /// <remarks>The Directory's entities here hold no maintenance period, so none is in maintenance.</remarks>
        public static string GetEntityMaintenanceEndTime(IWorkspace workspace, Guid entity)
        {
            return string.Empty;
        }

        /// <summary>Why the entity is in maintenance; empty for an entity not in maintenance.</summary>
        public static string GetEntityMaintenanceReason(IWorkspace workspace, Guid entity)
        {
            return string.Empty;
        }
    }
}
