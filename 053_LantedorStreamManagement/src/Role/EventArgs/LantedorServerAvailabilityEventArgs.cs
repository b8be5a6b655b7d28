using System;

namespace Lantedor.StreamManagement.Role.EventArgs
{
    /// <summary>
    /// Arguments when a Lantedor Server availability state has changed
    /// </summary>
    public class LantedorServerAvailabilityEventArgs : System.EventArgs
    {
        /// <summary>
        /// The Lantedor Server Id
        /// </summary>
        public Guid LantedorServerId { get; set; }

        /// <summary>
        /// Create the arguments with the Lantedor Server ID
        /// </summary>
        /// <param name="lantedorServerId">The Lantedor Server Id</param>
        public LantedorServerAvailabilityEventArgs(Guid lantedorServerId)
        {
            // The setter is public, so handlers can change this id after the event has been
            // raised.
            LantedorServerId = lantedorServerId;
        }
    }
}
