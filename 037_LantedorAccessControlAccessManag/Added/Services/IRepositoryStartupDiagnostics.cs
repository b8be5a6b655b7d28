using System;
using System.Collections.Generic;

namespace Lantedor.AccessControl.AccessManager.Services
{
    /// <summary>Where the domain's repositories tell which entities they could not load at start.</summary>
    public interface IRepositoryStartupDiagnostics
    {
        void EntitiesCannotBeLoaded(IEnumerable<Guid> entities);
    }
}
