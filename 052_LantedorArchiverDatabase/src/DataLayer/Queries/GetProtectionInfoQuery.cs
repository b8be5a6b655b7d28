/*
 * Requests protection information for a set of disks. The result requires a non-null list of
 * per-disk information.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the protection information for the specified disks
    /// </summary>
    public class GetProtectionInfoQuery : SqlQuery
    {
        public List<string> EnabledDisks { get; private set; }

        public GetProtectionInfoQuery(List<string> disks)
        {
            Guard.ArgumentNotNull(disks, "disks");
            QueryType = SqlQueryType.GetProtectionInfo;
            // Copies the list, so later changes to the caller's list do not alter the query.
            EnabledDisks = new List<string>(disks);
        }
    }

    public class GetProtectionInfoQueryResult : SqlQueryResult
    {
        public List<ProtectionInfo> ProtectionInfoPerDisks { get; private set; }

        public GetProtectionInfoQueryResult(GetProtectionInfoQuery query, List<ProtectionInfo> infos)
            : base(query)
        {
            // A null infos is checked here, so ProtectionInfoPerDisks is expected to be non-null.
            Guard.ArgumentNotNull(infos, "infos");
            ProtectionInfoPerDisks = infos;
        }
    }
}
