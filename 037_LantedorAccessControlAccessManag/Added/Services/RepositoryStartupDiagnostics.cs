using System;
using System.Collections.Generic;
using System.Collections.Immutable;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Hands the entities the repositories could not load to the role service, which makes them part of the role's health.</summary>
    public class RepositoryStartupDiagnostics : IRepositoryStartupDiagnostics
    {
        private readonly AccessManagerRoleService m_service;

        public RepositoryStartupDiagnostics(AccessManagerRoleService service)
        {
            m_service = service;
        }

        public void EntitiesCannotBeLoaded(IEnumerable<Guid> entities)
        {
            m_service.Post(new RoleCommand.ProcessRepositoryEntitiesCannotBeLoaded(entities.ToImmutableHashSet()));
        }
    }
}
