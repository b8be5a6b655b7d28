using System;

namespace Lantedor.StreamManagement.Role.AgentManagement
{
    /// <summary>
    /// Exception raised when a Lantedor server is unavailable.
    /// </summary>
    internal class LantedorServerUnavailableException : Exception
    {
        /// <summary>
        /// Creates a new instance of the <see cref="LantedorServerUnavailableException"/> class.
        /// </summary>
        /// <param name="error">The error message.</param>
        public LantedorServerUnavailableException(string error) : base(error)
        {
        }
    }
}
