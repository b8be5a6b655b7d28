/*
 * Serializable event data that reports an agent's URI and its new server state. Private setters
 * keep both fixed after construction, except when data-contract deserialization sets them.
 */
using System;
using System.Runtime.Serialization;

namespace Lantedor.Media.Gateway.Agent
{
    [DataContract]
    public class StateChangeEventArgs : EventArgs
    {
        [DataMember]
        public string AgentUri { get; private set; }

        [DataMember]
        public ServerState State { get; private set; }

        public StateChangeEventArgs(string agentUri, ServerState state)
        {
            AgentUri = agentUri;
            State = state;
        }
    }
}
