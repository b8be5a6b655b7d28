using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface for load balancing algorithms
    /// </summary>
    public interface ILoadBalancingAlgorithm
    {
        /// <summary>
        /// Selects the best Lantedor Server on the requested subnet.
        /// </summary>
        /// <param name="subnet">The subnet where to select the best Lantedor Server</param>
        /// <param name="lantedorServersOnSubnet">Lantedor Servers on the subnet</param>
        /// <returns>Returns the best lantedor server id</returns>
        Guid SelectBestLantedorServer(Guid subnet, IList<Guid> lantedorServersOnSubnet);

        /// <summary>
        /// Clones the load balancing algorithm
        /// </summary>
        ILoadBalancingAlgorithm Clone();
    }
}
