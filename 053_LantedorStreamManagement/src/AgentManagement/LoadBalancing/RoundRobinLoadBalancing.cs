using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.Interfaces;

namespace Lantedor.StreamManagement.AgentManagement.LoadBalancing
{
    /// <summary>
    /// Round-robin load balancing. Distribute the load evenly on all Lantedor server.
    /// </summary>
    internal class RoundRobinLoadBalancing : ILoadBalancingAlgorithm
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public RoundRobinLoadBalancing()
        {
            // Keyed by subnet, so each subnet advances its own rotation independently.
            m_lastSelectedLantedorServers = new Dictionary<Guid, int>();
        }

        /// <summary>
        /// Clone the current instance.
        /// </summary>
        /// <returns>A cloned instance of that load balancing algorithm.</returns>
        public ILoadBalancingAlgorithm Clone()
        {
            // The clone starts with no history, so its first pick on every subnet is index 0.
            return new RoundRobinLoadBalancing();
        }

        /// <summary>
        /// Select the next Lantedor server on a subnet according to roound robin logic.
        /// </summary>
        /// <param name="subnet">Subnet on which we are looking for a Lantedor server.</param>
        /// <param name="lantedorServersOnSubnet">The list of all Lantedor servers on the subnet.</param>
        public Guid SelectBestLantedorServer(Guid subnet, IList<Guid> lantedorServersOnSubnet)
        {
            // An empty list returns Guid.Empty and leaves the stored index untouched.
            if (lantedorServersOnSubnet.Count == 0)
            {
                return Guid.Empty;
            }

            int lastSelectedLantedorServerIndex;

            // On a subnet's first request the out value stays 0, so the first server is chosen.
            if (m_lastSelectedLantedorServers.TryGetValue(subnet, out lastSelectedLantedorServerIndex))
            {
                // The next Lantedor server is the one next (index + 1) to the one that we selected last time.
                ++lastSelectedLantedorServerIndex;
            }

            // If the last selected Lantedor server is the last one on the list, 
            // this wraps the index back to the first one.
            lastSelectedLantedorServerIndex %= lantedorServersOnSubnet.Count;

            // Save the selected Lantedor server.
            m_lastSelectedLantedorServers[subnet] = lastSelectedLantedorServerIndex;

            // Return the selected Lantedor server.
            return lantedorServersOnSubnet[lastSelectedLantedorServerIndex];
        }

        /// <summary>
        /// Contains the last selected Lantedor server per subnet.
        /// </summary>
        private readonly Dictionary<Guid, int> m_lastSelectedLantedorServers;
    }
}
