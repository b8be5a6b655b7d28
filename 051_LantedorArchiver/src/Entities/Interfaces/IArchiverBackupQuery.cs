// Written from its callers (BackupQueryDispatcher, ArchiverSqlManager): the query of backup sets.
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver.Entities.Interfaces
{
    /// <summary>The queries answered from the backup sets.</summary>
    public interface IArchiverBackupQuery : IArchiverQuery
    {
        List<Guid> Cameras { get; }
        string CustomFolderPath { get; }
        Guid DestinationAgentId { get; }
        DateTime CreationTime { get; }
        DateTime StartTime { get; }
        DateTime EndTime { get; }
        int MaxResults { get; }
        bool SortAscending { get; }
    }
}
