using System;
using System.Collections.Generic;

namespace Lantedor.StreamManagement.Role.EventArgs
{
    /// <summary>
    /// Arguments when a Lantedor Server is available from a query
    /// </summary>
    public class LantedorServerAvailableEventArgs : System.EventArgs
    {
        /// <summary>
        /// The Lantedor Servers Ids
        /// </summary>
        public List<Guid> LantedorServers { get; set; }

        /// <summary>
        /// Create the arguments with the Lantedor Servers Ids
        /// </summary>
        /// <param name="lantedorServer">The Lantedor Server Ids</param>
        public LantedorServerAvailableEventArgs(IEnumerable<Guid> lantedorServer)
        {
            // Copies the ids, so later changes to the source sequence do not reach this event.
            LantedorServers = new List<Guid>(lantedorServer);
        }
    }
}
