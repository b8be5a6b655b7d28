namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Defines the status of the agent creation
    /// </summary>
    public interface IAgentCreationStatus
    {
        /// <summary>
        /// Gets creation result
        /// </summary>
        AgentCreationResult Result { get; }

        /// <summary>
        /// Gets the error description if any
        /// </summary>
        string ErrorDescritption { get; }

        /// <summary>
        /// Determines whether creation status is succeeded
        /// </summary>
        bool IsSucceeded { get; }
    }
}
