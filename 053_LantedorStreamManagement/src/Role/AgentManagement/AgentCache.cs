/*
 * Stores stream filter agent records, keyed by outputted stream URI and subnet, through the data
 * layer, and raises an event when an agent's server changes. Lookups go straight to the store,
 * while Add, Update and DeleteAll share one lock. TryGetAgent wipes every stored agent when the
 * found record has a 36-character service id, but still returns that record. UpdateAgent either
 * inserts a new record or overwrites the existing one, and can fire the event before saving.
 */
namespace Lantedor.StreamManagement.Role.AgentManagement
{
    using Lantedor.StreamManagement.Role.DataLayer;
    using System;
    using System.Net;

    using EventArgs = System.EventArgs;

    internal class AgentCache : Lantedor.StreamManagement.Interfaces.IAgentCache
    {
        #region Events

        public event EventHandler<Lantedor.StreamManagement.Interfaces.AgentLocationModifiedEventArgs> AgentLocationModified;

        #endregion

        #region Fields

        /// <summary>
        /// Serializes the writes and the bulk delete only; Get calls run outside it.
        /// </summary>
        private readonly object m_lock = new object();

        private readonly IDataAccess m_dataAccess;

        #endregion

        public AgentCache(IDataAccess dataAccess)
        {
            m_dataAccess = dataAccess;
        }

        ///<inheritdoc />
        public bool TryGetAgent(string outputtedStreamUri, Guid subnet, out StreamFilterAgent agent)
        {
            agent = m_dataAccess.StreamFilterAgent.Get(outputtedStreamUri, subnet);

            if (agent == null)
            {
                return false;
            }
            else
            {
                // One old-format record clears the whole table, not just itself, yet the caller
                // still receives this record and true.
                if (IsOldLantedorServiceIdFormat(agent.LantedorServiceId))
                {
                    lock (m_lock)
                    {
                        m_dataAccess.StreamFilterAgent.DeleteAll();
                    }
                }

                return true;
            }
        }

        /// <inheritdoc />
        public StreamFilterAgent UpdateAgent(string outputtedStreamUri, Guid subnet, Guid lantedorServer, string lantedorServiceId, bool notifyUpdateIfNeeded, IPEndPoint multicastAddress)
        {
            // multicastAddress is read in both branches, so a null value throws whether the record
            // exists or not.
            var agent = m_dataAccess.StreamFilterAgent.Get(outputtedStreamUri, subnet);

            if (agent == null)
            {
                agent = new StreamFilterAgent
                {
                    OutputtedStreamUri = outputtedStreamUri,
                    OutputtedStreamUriHash = outputtedStreamUri.GetHashCode(),
                    Subnet = subnet,
                    LantedorServer = lantedorServer,
                    LantedorServiceId = lantedorServiceId,
                    StreamFilter = 0,
                    MulticastIP = multicastAddress.Address.ToString(),
                    MulticastPort = multicastAddress.Port,
                };

                lock (m_lock)
                {
                    m_dataAccess.StreamFilterAgent.Add(agent);
                }
            }
            else
            {
                // Captured before the overwrite so the event can report both servers, e.g. moving
                // from server A to B raises new B, old A.
                var oldLantedorServer = agent.LantedorServer;

                agent.LantedorServer = lantedorServer;
                agent.LantedorServiceId = lantedorServiceId;
                agent.MulticastIP = multicastAddress.Address.ToString();
                agent.MulticastPort = multicastAddress.Port;

                // Handlers run synchronously here, before Update persists the change.
                if (notifyUpdateIfNeeded && oldLantedorServer != lantedorServer)
                {
                    NotifyAgentLocationModified(agent, oldLantedorServer);
                }

                lock (m_lock)
                {
                    m_dataAccess.StreamFilterAgent.Update(agent);
                }
            }

            return agent;
        }

        private static bool IsOldLantedorServiceIdFormat(string lantedorServiceId)
        {
            // Only the length is checked, so any 36-character id counts as the old format.
            return (lantedorServiceId.Length == 36);  //36 is the length of a guid.
        }

        private void NotifyAgentLocationModified(StreamFilterAgent newAgent, Guid oldLantedorServer)
        {
            // The null check skips the call when nobody subscribed; arguments are new server, old
            // server, then service id.
            AgentLocationModified?.Invoke(this, new Lantedor.StreamManagement.Interfaces.AgentLocationModifiedEventArgs(newAgent.LantedorServer, oldLantedorServer, newAgent.LantedorServiceId));
        }
    }
}
