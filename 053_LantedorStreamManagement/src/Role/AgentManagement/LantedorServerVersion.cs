namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// Represents the version of a Lantedor Server
    /// </summary>
    public enum LantedorServerVersion
    {
        /// <summary>
        /// Lantedor server version 5.0
        /// </summary>
        Version_5_0_GA,

        /// <summary>
        /// Any Lantedor Server version other than 5.0
        /// </summary>
        Version_After_5_0_GA
    }
}
