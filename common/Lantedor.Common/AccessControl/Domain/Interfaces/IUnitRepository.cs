using System;
using System.Collections.Generic;
using Lantedor.AccessControl.Domain.Entities;
namespace Lantedor.AccessControl.Domain.Interfaces
{
    /// <summary>The units the role owns, by their entity id.</summary>
    public interface IUnitRepository
    {
        /// <summary>The ids of the units.</summary>
        IEnumerable<Guid> Units { get; }
        /// <summary>The unit of the id; null when the role has none.</summary>
        Unit GetUnitByGuid(Guid unitGuid);
    }
}
