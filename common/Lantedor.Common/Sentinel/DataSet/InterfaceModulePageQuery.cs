// Written from its callers in 039 (the interface module search): a page of interface modules, restricted to units.
using System;
using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.DataSet.EntityQuery
{
    public class InterfaceModulePageQuery : EntityPageQuery
    {
        /// <summary>The units the modules must be under; empty for any.</summary>
        public List<Guid> Units { get; set; } = new List<Guid>();
    }
}
