namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// Describes the state of <see cref="LantedorServerAvailabilityChecker"/>
    /// </summary>
    public enum LantedorServerAvailabilityCheckerState
    {
        /// <summary>
        /// Initial state
        /// </summary>
        None,

        /// <summary>
        /// Waiting
        /// </summary>
        Wait,

        /// <summary>
        /// Checking
        /// </summary>
        Checking,

        /// <summary>
        /// Disposed state
        /// </summary>
        Disposed
    }
}
