// Written from its caller (047's field-of-view monitoring): the network options of the workstation,
// read from the workspace's options extension of that name.
using System;

namespace Lantedor.Platform.Interfaces.Options
{
    public static class OptionsHelper
    {
        /// <summary>The name of the options extension that holds the network settings.</summary>
        public const string NetworkOptionsName = "Network";

        /// <summary>The workstation's network options, or null when no module registered them.</summary>
        public static NetworkOption GetCurrentNetworkOptions(Lantedor.Workspace.IWorkspace workspace)
        {
            var extension = workspace?.Options?[NetworkOptionsName];
            if (extension == null)
            {
                return null;
            }
            object network = extension["ClientNetwork"];
            return new NetworkOption { ClientNetwork = network is Guid ? (Guid)network : Guid.Empty };
        }
    }

    /// <summary>The network the workstation streams through (named NetworkOption where 054 declares its variables).</summary>
    public class NetworkOption
    {
        public Guid ClientNetwork { get; set; }

        /// <summary>The options of a workstation that set none: the default network, any port, any network card.</summary>
        public static NetworkOption Default => new NetworkOption();

        /// <summary>The Directory these options are kept for.</summary>
        public Guid DirectoryId { get; set; }

        /// <summary>The ports the workstation's firewall lets unicast video in through; null for any.</summary>
        public Lantedor.DataRange<int> ClientFirewallPorts { get; set; }

        /// <summary>The physical address of the network card the video is received on; empty for any.</summary>
        public string NetworkCard { get; set; } = string.Empty;
    }
}
