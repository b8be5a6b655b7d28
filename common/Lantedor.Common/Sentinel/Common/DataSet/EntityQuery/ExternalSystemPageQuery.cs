using System.Collections.Generic;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    /// <summary>Asks for the roles of the given external system types: a page query (039's unit wizard also narrows it by
    /// the owners' kinds, <see cref="EntityPageQuery.EntityExternalSystemTypes"/>).</summary>
    public class ExternalSystemPageQuery : EntityPageQuery
    {
        public List<ExternalSystemType> ExternalSystemTypes { get; set; } = new List<ExternalSystemType>();
    }
}
