using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.Interfaces;

namespace Lantedor.StreamManagement.AgentManagement.LoadBalancing
{
    /// <summary>
    /// Always assign the first available Lantedor server.
    /// </summary>
    internal class NoLoadBalancing : ILoadBalancingAlgorithm
    {
        /// <summary>
        /// Clone the current instance.
        /// </summary>
        /// <returns>A cloned instance of that load balancing algorithm.</returns>
        public ILoadBalancingAlgorithm Clone()
        {
            return new NoLoadBalancing();
        }

        /// <summary>
        /// Select the first available Lantedor server on a subnet.
        /// </summary>
        /// <param name="subnet">Subnet on which we are looking for a Lantedor server.</param>
        /// <param name="lantedorServersOnSubnet">The list of all Lantedor servers on the subnet.</param>
        public Guid SelectBestLantedorServer(Guid subnet, IList<Guid> lantedorServersOnSubnet)
        {
            // An empty subnet yields Guid.Empty instead of throwing; callers treat that as no
            // server available.
            if (lantedorServersOnSubnet.Count == 0)
            {
                return Guid.Empty;
            }

            // No state is kept, so every call on the same list returns the same server.
            return lantedorServersOnSubnet[0];
        }
    }
}
