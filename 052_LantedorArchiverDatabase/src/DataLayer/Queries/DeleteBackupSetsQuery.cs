/*
 * Carries a list of backup sets for removal under the DeleteBackupSetFiles query type. The list is
 * stored as passed, without a copy.
 */
using System.Collections.Generic;

using Lantedor.Archiver.Database.Data;

namespace Lantedor.Archiver.Database.DataLayer.Queries
{
    /// <summary>
    /// Removes backup sets from the database
    /// </summary>
    public class DeleteBackupSetsQuery : SqlQuery
    {
        public List<BackupSet> BackupSets { get; private set; }

        public DeleteBackupSetsQuery(List<BackupSet> backupSets)
        {
            Guard.ArgumentNotNull(backupSets, "backupSets");
            QueryType = SqlQueryType.DeleteBackupSetFiles;
            BackupSets = backupSets;
        }
    }
}
