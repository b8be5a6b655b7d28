// Written from its caller in 054 (the video viewer reads the network options of the Directory it is connected to).
using System.Collections.Generic;

namespace Lantedor.Workspace.Options
{
    /// <summary>The workstation's "Network" options: the network options kept for each Directory.</summary>
    public interface INetworkOptionsExtension : IOptionsExtension
    {
        IEnumerable<Lantedor.Platform.Interfaces.Options.NetworkOption> NetworkOptions { get; }
    }
}
