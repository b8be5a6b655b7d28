/*
 * Describes a backup-set lookup for one collection by start, end and creation times, an optional
 * custom folder and a result cap. When disconnected, it answers with an empty list instead of
 * null.
 */
using System;
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Returns the backup sets of a collection
    /// </summary>
    public class GetBackupFilesQuery : SqlQuery
    {
        /// <summary>
        /// maxResults defaults to -1 when the caller gives no cap.
        /// </summary>
        public GetBackupFilesQuery(Guid collectionGuid, DateTime startTime, DateTime endTime, DateTime creationTime, string customBackupFolder, int maxResults = -1)
        {
            // The query type is GetBackupSetFilesToDelete, not a generic backup lookup.
            QueryType = SqlQueryType.GetBackupSetFilesToDelete;
            CollectionGuid = collectionGuid;
            StartTime = startTime;
            EndTime = endTime;
            CreationTime = creationTime;
            MaxResults = maxResults;
            CustomBackupFolder = customBackupFolder;
        }

        internal override SqlQueryResult GetResultIfDisconnected()
        {
            // Overrides the base, which returns null, so receivers get an empty BackupSets list
            // while disconnected.
            return new GetBackupFilesQueryResult(this, new List<BackupSet>());
        }

        public Guid CollectionGuid { get; private set; }

        public DateTime StartTime { get; private set; }

        public DateTime EndTime { get; private set; }

        public DateTime CreationTime { get; private set; }

        public string CustomBackupFolder { get; private set; }

        public int MaxResults { get; private set; }
    }

    public class GetBackupFilesQueryResult : SqlQueryResult
    {
        public List<BackupSet> BackupSets { get; set; }

        public GetBackupFilesQueryResult(GetBackupFilesQuery query, List<BackupSet> files)
            : base(query)
        {
            // Normalizes null to an empty list, so BackupSets is never null after construction.
            BackupSets = files ?? new List<BackupSet>();
        }
    }
}
