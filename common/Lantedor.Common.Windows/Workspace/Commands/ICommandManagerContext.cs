// Written from its callers in 048 (TileLayout) and 054.
using System;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Workspace.Commands
{
    /// <summary>Where the workspace's commands run and what they act on.</summary>
    public interface ICommandManagerContext
    {
        /// <summary>Gets whether commands run on this workstation (not for a remote one).</summary>
        bool IsLocal { get; }

        /// <summary>Takes the active page and its selection again as what the commands act on.</summary>
        void UpdateContext();

        // Named by 054 (the CCTV keyboard and the analog monitor controller):
        /// <summary>The logical id of the entity the commands act on (0 for none).</summary>
        int Entity { get; set; }

        /// <summary>The type of that entity.</summary>
        EntityType EntityType { get; set; }

        /// <summary>The logical id of the monitor the commands act on (0 for none).</summary>
        int Monitor { get; set; }

        /// <summary>The tile of that monitor the commands act on.</summary>
        int Tile { get; set; }

        event EventHandler EntityChanged;

        event EventHandler EntityTypeChanged;
    }
}
