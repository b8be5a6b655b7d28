using System;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Occurs when the media router location of an agent is modified.
    /// </summary>
    /// <remarks>
    /// By convention, if the NewLantedorServer is equal to Guid.Empty, the agent was not associated 
    /// to any lantedorServer.
    /// </remarks>
    public class AgentLocationModifiedEventArgs : System.EventArgs
    {
        /// <summary>
        /// New associated media router unique GUID.
        /// </summary>
        public Guid NewLantedorServer { get; set; }

        /// <summary>
        /// Old associated media router unique GUID.
        /// </summary>
        public Guid OldLantedorServer { get; set; }

        /// <summary>
        /// Lantedor service associated with the agent.
        /// </summary>
        public string LantedorServiceId { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="newLantedorServer"></param>
        /// <param name="oldLantedorServer"></param>
        /// <param name="lantedorServiceId"></param>
        public AgentLocationModifiedEventArgs(
                Guid newLantedorServer,
                Guid oldLantedorServer,
                string lantedorServiceId
           )
        {
            // Guid.Empty as the new server means the agent is no longer tied to any server.
            NewLantedorServer = newLantedorServer;
            OldLantedorServer = oldLantedorServer;
            LantedorServiceId = lantedorServiceId;
        }
    }
}
