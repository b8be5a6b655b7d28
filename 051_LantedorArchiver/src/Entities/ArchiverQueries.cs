// Written from their callers (QueryManager, ArchiverSqlManager, ArchiveTransferManager,
// BackupQueryDispatcher): the queries clients send to the archiver agent.
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Archiver.Entities.Interfaces;

namespace Lantedor.Archiver.Entities
{
    /// <summary>The kinds of archiver query, named in the completion each one gets.</summary>
    public enum ArchiverQueryType
    {
        GetSequences,
        GetThumbnails,
        GetBackups,
        GetMotion,
        GetVideoTransferStates,
        GetEvents,
        GetFiles,
    }

    /// <summary>How an archiver query ended.</summary>
    public enum ArchiverQueryError
    {
        None,
        Timeout,
        Failed,
    }

    /// <summary>A query to the archiver: who asked (application and its context) and about which entity.</summary>
    public interface IArchiverQuery
    {
        Guid SourceApplication { get; }
        uint QueryContext { get; }
        Guid EntityIdentifier { get; }
    }

    /// <summary>The queries answered by the motion search of the recording engine.</summary>
    public interface IArchiverMotionQuery : IArchiverQuery
    {
    }

    /// <summary>The queries answered by the archive transfer manager.</summary>
    public interface IArchiverTransferStateQuery : IArchiverQuery
    {
        bool IsDetailsQuery { get; }
        TimeSpan QueryTotalDuration { get; }
        bool OnlyActiveTransfer { get; }
        List<Guid> SpecificGroupsToQuery { get; }
    }

    /// <summary>What every archiver query holds.</summary>
    [Serializable]
    public abstract class ArchiverQuery : IArchiverQuery
    {
        protected ArchiverQuery()
        {
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MaxValue;
            MaxResults = -1;
        }

        public Guid SourceApplication { get; set; }
        public uint QueryContext { get; set; }
        public Guid EntityIdentifier { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        /// <summary>-1 for every result.</summary>
        public int MaxResults { get; set; }

        public override string ToString()
        {
            return string.Format("{0} {1} [{2:o} - {3:o}] max {4}", GetType().Name, EntityIdentifier, StartTime, EndTime, MaxResults);
        }
    }

    /// <summary>The recorded sequences of a camera between two times.</summary>
    [Serializable]
    public class ArchiverSequenceQuery : ArchiverQuery
    {
        /// <summary>Gaps of at most this many seconds join two sequences into one.</summary>
        public int Precision { get; set; }
    }

    /// <summary>The recorded events of a camera between two times, of the types listed (all when none is).</summary>
    [Serializable]
    public class ArchiverEventQuery : ArchiverQuery
    {
        public ArchiverEventQuery()
        {
            EventTypes = new List<int>();
        }

        public List<int> EventTypes { get; set; }
    }

    /// <summary>The video files of a camera that overlap two times.</summary>
    [Serializable]
    public class ArchiverFileQuery : ArchiverQuery
    {
    }

    /// <summary>Thumbnails of a camera at given times.</summary>
    [Serializable]
    public class ArchiverThumbnailQuery : ArchiverQuery
    {
        public ArchiverThumbnailQuery()
        {
            Timestamps = new List<Lantedor.StreamManagement.Provider.Interfaces.ThumbnailQueryItem>();
            UserLevel = byte.MaxValue;
        }

        /// <summary>The times asked for: each a range, a thumbnail count and a width.</summary>
        public List<Lantedor.StreamManagement.Provider.Interfaces.ThumbnailQueryItem> Timestamps { get; set; }
        public byte UserLevel { get; set; }
    }

    /// <summary>Motion found in a camera's recordings.</summary>
    [Serializable]
    public class ArchiverMotionQuery : ArchiverQuery, IArchiverMotionQuery
    {
    }

    /// <summary>The backup sets of some cameras.</summary>
    [Serializable]
    public class ArchiverBackupQuery : ArchiverQuery, IArchiverBackupQuery
    {
        public ArchiverBackupQuery(IEnumerable<Guid> cameras, string customFolderPath, Guid destinationAgentId, DateTime creationTime)
        {
            Cameras = (cameras ?? Enumerable.Empty<Guid>()).ToList();
            CustomFolderPath = customFolderPath;
            DestinationAgentId = destinationAgentId;
            CreationTime = creationTime;
        }

        public List<Guid> Cameras { get; private set; }
        public string CustomFolderPath { get; private set; }
        public Guid DestinationAgentId { get; private set; }
        public DateTime CreationTime { get; private set; }
        public bool SortAscending { get; set; }
    }

    /// <summary>The state of the transfer groups, answered for a while as it changes.</summary>
    [Serializable]
    public class ArchiverTransferStateQuery : ArchiverQuery, IArchiverTransferStateQuery
    {
        public ArchiverTransferStateQuery(bool isDetailsQuery, TimeSpan queryTotalDuration, bool onlyActiveTransfer, List<Guid> specificGroupsToQuery)
        {
            IsDetailsQuery = isDetailsQuery;
            QueryTotalDuration = queryTotalDuration;
            OnlyActiveTransfer = onlyActiveTransfer;
            SpecificGroupsToQuery = specificGroupsToQuery ?? new List<Guid>();
        }

        public bool IsDetailsQuery { get; private set; }
        public TimeSpan QueryTotalDuration { get; private set; }
        public bool OnlyActiveTransfer { get; private set; }
        public List<Guid> SpecificGroupsToQuery { get; private set; }

        public override string ToString()
        {
            return string.Format("details:{0} duration:{1} onlyActive:{2} groups:{3}", IsDetailsQuery, QueryTotalDuration, OnlyActiveTransfer, string.Join(",", SpecificGroupsToQuery));
        }
    }
}
