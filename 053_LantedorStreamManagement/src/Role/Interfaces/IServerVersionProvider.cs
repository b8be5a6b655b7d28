using System;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Provides an interface to get the version of a server
    /// </summary>
    public interface IServerVersionProvider
    {
        /// <summary>
        /// Gets the version of a server
        /// </summary>
        /// <param name="serverId">Id of the server</param>
        /// <returns>Version</returns>
        Version GetServerVersion(Guid serverId);
    }
}
