using System;

namespace Lantedor.StreamManagement.EventArgs
{
    /// <summary>
    /// Event args used to publish agent is started.
    /// </summary>
    public class AgentStartedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Type of the agent.
        /// </summary>
        public Guid AgentType { get; private set; }

        /// <summary>
        /// ID of agent instance.
        /// </summary>
        public Guid InstanceId { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="instanceId">ID of started agent instance.</param>
        /// <param name="agentType">Type of started agent.</param>
        public AgentStartedEventArgs(Guid instanceId, Guid agentType)
            : base()
        {
            // Note the argument order is instance id first, then agent type.
            InstanceId = instanceId;
            AgentType = agentType;
        }
    }
}
