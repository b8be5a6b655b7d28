using System;
using Lantedor.Epsilon.Common.Interfaces.Workspace;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.AccessControl.Module.Pages.Neat.EntityConfigBrowser
{
    /// <summary>
    /// Loads the configuration the access-control page's items ask for (an entity, with the data groups of the
    /// request) and hands each request back to the item that made it.
    /// </summary>
    public class EntityConfigFetcher
    {
        private IWorkspace m_workspace;

        public void Initialize(IWorkspace workspace)
        {
            m_workspace = workspace;
        }

        /// <summary>Loads the request's entity and gives the request back to its requester; a request for an entity the directory does not hold is dropped.</summary>
        public void Fetch(EntityConfigRequest request)
        {
            var manager = m_workspace?.Proxy?.EntityManager;
            if (manager == null || request.Requester == null || request.Entity == Guid.Empty)
                return;
            if (manager.GetEntity<IBOEntity>(request.Entity) == null)
                return;
            request.Requester.ConfigResponseReceived(request);
        }
    }
}
