/*
 * Requests disk usage. The query starts with an empty, settable disk list, and the result holds a
 * copy of the usages or an empty list.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the disk usages
    /// </summary>
    public class GetDiskUsageQuery : SqlQuery
    {
        public List<string> EnabledDisks { get; set; }

        public GetDiskUsageQuery()
        {
            QueryType = SqlQueryType.GetDiskUsage;
            EnabledDisks = new List<string>();
        }
    }

    public class GetDiskUsageQueryResult : SqlQueryResult
    {
        public List<DiskUsage> DiskUsages { get; set; }

        public GetDiskUsageQueryResult(GetDiskUsageQuery query, IList<DiskUsage> infos)
            : base(query)
        {
            // Copies infos, so the result does not share the caller's list, and a null infos
            // throws.
            DiskUsages = new List<DiskUsage>(infos);
        }

        public GetDiskUsageQueryResult(GetDiskUsageQuery query)
            : base(query)
        {
            DiskUsages = new List<DiskUsage>();
        }
    }
}
