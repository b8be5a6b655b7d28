// Written from its callers (TransferGroupConfig, ArchiveTransferManager, the importers): the
// transfer group entity as the role hands it to the agent.
using System;
using System.Collections.Generic;

namespace Lantedor.Archiver.Entities
{
    /// <summary>A transfer group: what it transfers (its streams), when (its schedule) and which sequences (its criteria).</summary>
    [Serializable]
    public class TransferGroup
    {
        /// <summary>The kinds of transfer a group runs.</summary>
        public enum Type
        {
            ArchiveTransfer,
            Archiver,
            Local,
            Duplicate,
            Federation,
            RestClient,
            FileAccessManager,
            Mounting,
            EdgeTransfer,
            UnitTrickling,
            ArchiveConsolidation,
            Backup,
            BackupTransfer,
            BackupArchives,
            Restore,
            RestoreTransfer,
            RestoreArchives,
            RestoreGuid,
            ImportTransfer,
            ImportDatabaseRoleSpecific,
        }

        /// <summary>A user or role that owns the video a stream transfers.</summary>
        [Serializable]
        public class StreamOwner
        {
            public StreamOwner()
            {
            }

            public StreamOwner(Guid ownerId, bool isFederated)
            {
                OwnerId = ownerId;
                IsFederated = isFederated;
            }

            public Guid OwnerId { get; set; }

            /// <summary>Whether the owner is a federated system rather than an archiver of this one.</summary>
            public bool IsFederated { get; set; }
        }

        /// <summary>One camera stream of the group.</summary>
        [Serializable]
        public class Stream
        {
            public Stream()
            {
                Owners = new StreamOwner[0];
                Timezone = TimeZoneInfo.Utc;
            }

            public string Uri { get; set; }
            public Guid CollectionId { get; set; }
            public Guid CameraId { get; set; }
            public string CameraName { get; set; }
            public TimeZoneInfo Timezone { get; set; }
            public StreamOwner[] Owners { get; set; }
            public bool IsFederated { get; set; }
            public byte FederatedUserLevel { get; set; }
            public int RetentionPeriod { get; set; }
        }

        /// <summary>When the group runs.</summary>
        [Serializable]
        public class ScheduleConfig
        {
            internal HashSet<DayOfWeek> m_selectedDays = new HashSet<DayOfWeek>();

            public bool Enabled { get; set; }
            public DateTime StartTime { get; set; }
            /// <summary>Minutes; 0 for no limit.</summary>
            public int Duration { get; set; }
            /// <summary>Minutes between runs.</summary>
            public int Frequency { get; set; }
            public bool OnConnection { get; set; }
            public int OnConnectionWaitTime { get; set; }
            public bool UseDaysOfWeek { get; set; }
            public bool OnlyOnce { get; set; }
        }

        /// <summary>A time range added to the sequences the criteria select.</summary>
        [Serializable]
        public class TimeRange
        {
            public bool IsEnable { get; set; }
            public int LastPeriodInMinute { get; set; }
            public DateTime IntervalStart { get; set; }
            public DateTime IntervalStop { get; set; }
        }

        /// <summary>Which sequences the group transfers.</summary>
        [Serializable]
        public class CriteriaConfig
        {
            public CriteriaConfig()
            {
                Everything = true;
                AbsoluteRanges = new List<DataRange<DateTime>>();
            }

            public bool Everything { get; set; }
            public bool Alarms { get; set; }
            public bool InputTriggers { get; set; }
            public bool VideoAnalyticsEvents { get; set; }
            public bool MotionEvents { get; set; }
            public bool Bookmarks { get; set; }
            public bool ProtectedVideos { get; set; }
            public TimeRange AdditionalTimeRange { get; set; }
            public List<DataRange<DateTime>> AbsoluteRanges { get; set; }
            public TimeSpan OffloadBefore { get; set; }
            public TimeSpan OffloadAfter { get; set; }
        }

        /// <summary>The group's schedule, criteria and limits.</summary>
        [Serializable]
        public class Configuration
        {
            public Configuration()
            {
                Schedule = new ScheduleConfig();
                Criterias = new CriteriaConfig();
                SimultaneousDownload = 1;
            }

            public ScheduleConfig Schedule { get; set; }
            public CriteriaConfig Criterias { get; set; }
            public int SimultaneousDownload { get; set; }
            public int MinutesToIgnore { get; set; }
        }

        public TransferGroup()
        {
            Config = new Configuration();
            Streams = new List<Stream>();
            ArchiveSources = new List<Guid>();
            Certificates = new Dictionary<Guid, string>();
        }

        public Guid Guid { get; set; }
        public string Name { get; set; }
        public Type TransferType { get; set; }
        public Configuration Config { get; set; }
        public List<Stream> Streams { get; set; }
        public List<Guid> ArchiveSources { get; set; }
        /// <summary>Certificates by agent id.</summary>
        public Dictionary<Guid, string> Certificates { get; set; }
        public Guid RequestingUser { get; set; }
        public Guid RoleId { get; set; }
        public bool IsPersistent { get; set; }
    }
}
