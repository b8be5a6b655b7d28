namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Defines the agent creation result
    /// </summary>
    public enum AgentCreationResult
    {
        /// <summary>
        /// The agent was created
        /// </summary>
        Success,

        /// <summary>
        /// The agent is already exist
        /// </summary>
        AlreadyExist,

        /// <summary>
        /// Allocated host is unavailable
        /// </summary>
        HostUnavailable,

        /// <summary>
        /// The request failed because of some server error
        /// </summary>
        Error,
    }
}
