using Lantedor.StreamManagement.Role.DataLayer;
using System;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Describes a redirector cache
    /// </summary>
    public interface IRedirectorCache
    {
        /// <summary>
        /// Adds a new redirect agent to the cache
        /// </summary>
        /// <param name="lantedorServer">The Lantedor Server hosting the redirector agent</param>
        /// <param name="uri">The URI to hash for finding redirector agent</param>
        /// <param name="redirectorId">The Id of the redirector owner</param>
        void AddRedirector(LantedorServer lantedorServer, Uri uri, Guid redirectorId);

        /// <summary>
        /// Removes a redirect agent from the cache
        /// </summary>
        /// <param name="lantedorServer">The Lantedor Server hosting the redirector agent</param>
        void RemoveRedirector(LantedorServer lantedorServer);

        /// <summary>
        /// Removes a redirect agent from the cache
        /// </summary>
        /// <param name="reditectorId">Id of the redirector agent to remove</param>
        void RemoveRedirector(Guid reditectorId);
    }
}
