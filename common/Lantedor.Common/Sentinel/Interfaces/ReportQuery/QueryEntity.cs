// Written from its callers in 046 (the entities a report query names).
using System;

namespace Lantedor.Sentinel.Common.Interfaces.ReportQuery
{
    /// <summary>One entity a report query is about.</summary>
    public class QueryEntity
    {
        public Guid EntityIdentifier { get; set; }
    }
}
