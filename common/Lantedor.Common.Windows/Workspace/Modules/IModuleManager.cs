// The client module framework: the workspace's modules, written from the services of 039 and 054 that wait for them.
using System;

namespace Lantedor.Workspace.Modules
{
    /// <summary>The modules of the workspace.</summary>
    public interface IModuleManager
    {
        /// <summary>Raised once every module of the workspace has been loaded.</summary>
        event EventHandler Loaded;

        /// <summary>True once <see cref="Loaded"/> was raised.</summary>
        bool IsLoaded { get; }
    }
}
