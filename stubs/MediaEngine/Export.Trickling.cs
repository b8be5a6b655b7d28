// Part of the media engine stand-in: the trickling exporter, with which the archiver's
// transfers (trickling, backup, restore; 051's archive importers) copy other archivers' video of
// time ranges into their own archive, and the types it reports with. The engine's RTSP
// playback of other archivers is not rebuilt: the stand-in reaches no archive source (the
// owner list it answers is empty), so an export with ranges ends at once with NoFootage, and
// one with none with Success; it reports the ranges' statistics as it ends.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Lantedor.Concurrency;
using Lantedor.Media.Exporters;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.Media.Export
{
    /// <summary>An archiver (or federated system) that holds video a transfer can export.</summary>
    public class ExportArchiveOwner : IEquatable<ExportArchiveOwner>
    {
        public ExportArchiveOwner(Guid ownerId, bool isFederation)
        {
            OwnerId = ownerId;
            IsFederation = isFederation;
        }

        public Guid OwnerId { get; }
        public bool IsFederation { get; }

        public bool Equals(ExportArchiveOwner other) => other != null && other.OwnerId == OwnerId;
        public override bool Equals(object obj) => Equals(obj as ExportArchiveOwner);
        public override int GetHashCode() => OwnerId.GetHashCode();
        public override string ToString() => OwnerId.ToString();
    }

    /// <summary>The time ranges of one source of one owner to export.</summary>
    public class ExportRange
    {
        public ExportRange(ExportArchiveOwner owner, UniqueSource source, List<DateTimeRange> ranges)
        {
            Owner = owner;
            Source = source;
            Ranges = ranges ?? new List<DateTimeRange>();
        }

        public ExportArchiveOwner Owner { get; }
        public UniqueSource Source { get; }
        public List<DateTimeRange> Ranges { get; }
    }

    /// <summary>The ranges to export, one entry per owner and source.</summary>
    public class ExportRanges : IEnumerable<ExportRange>
    {
        // The archiver's importer edits the ranges from several tasks while it enumerates them:
        // every member locks, and enumeration runs over a copy.
        private readonly List<ExportRange> m_ranges = new List<ExportRange>();

        public int Count { get { lock (m_ranges) return m_ranges.Count; } }

        /// <summary>The owner's ranges of the source, replacing those it had.</summary>
        public void Set(ExportArchiveOwner owner, UniqueSource source, List<DateTimeRange> ranges)
        {
            lock (m_ranges)
            {
                Remove(owner, source);
                m_ranges.Add(new ExportRange(owner, source, ranges));
            }
        }

        /// <summary>Adds a range (none when null) to the owner's ranges of the source.</summary>
        public void Add(ExportArchiveOwner owner, UniqueSource source, DateTimeRange range)
        {
            lock (m_ranges)
            {
                var entry = m_ranges.FirstOrDefault(r => Equals(r.Owner, owner) && Equals(r.Source, source));
                if (entry == null)
                    m_ranges.Add(entry = new ExportRange(owner, source, null));
                if (range != null)
                    entry.Ranges.Add(range);
            }
        }

        /// <summary>The owner's ranges of the source; empty when it has none.</summary>
        public List<DateTimeRange> Get(ExportArchiveOwner owner, UniqueSource source)
        {
            lock (m_ranges)
            {
                var entry = m_ranges.FirstOrDefault(r => Equals(r.Owner, owner) && Equals(r.Source, source));
                return entry == null ? new List<DateTimeRange>() : entry.Ranges.ToList();
            }
        }

        public void Remove(ExportArchiveOwner owner, UniqueSource source)
        {
            lock (m_ranges)
                m_ranges.RemoveAll(r => Equals(r.Owner, owner) && Equals(r.Source, source));
        }

        public int OwnersCount() { lock (m_ranges) return m_ranges.Select(r => r.Owner).Distinct().Count(); }

        public IEnumerator<ExportRange> GetEnumerator() { lock (m_ranges) return m_ranges.ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>Which archive sources an export reads: all of the camera's, or only those listed.</summary>
    public enum ArchiveSourcesMode
    {
        ExportAllArchiveSources,
        IncludeListedSources,
    }

    /// <summary>How a transfer exports a stream: its source, filter, sources, retention and options.</summary>
    public class ArchiverTransferConfiguration
    {
        public ArchiverTransferConfiguration(string streamId, object sequenceFilter, string name, System.Net.NetworkInformation.PhysicalAddress network,
            List<Guid> archiveSources, int retentionPeriod)
        {
            StreamId = streamId;
            SequenceFilter = sequenceFilter;
            Name = name;
            Network = network;
            ArchiveSources = archiveSources ?? new List<Guid>();
            RetentionPeriod = retentionPeriod;
        }

        public string StreamId { get; }
        public object SequenceFilter { get; }
        public string Name { get; }
        public System.Net.NetworkInformation.PhysicalAddress Network { get; }
        public List<Guid> ArchiveSources { get; }
        public int RetentionPeriod { get; }
        public int MinimumTimeBetweenSequencesSec { get; set; }
        public int ArchiveMinutesPerTransfer { get; set; }
        public IExportOutputPathProvider OutputPathProvider { get; set; }
        public ArchiveSourcesMode ArchiveSourcesMode { get; set; }
        public bool CreateDirectoryStructure { get; set; }
        public bool CollapseSequences { get; set; }
        public bool IsBackup { get; set; }
        public bool IncludeWatermarks { get; set; }
        public string OptionalSubfolder { get; set; }
        public Dictionary<string, object> AdditionalParameters { get; } = new Dictionary<string, object>();
    }

    /// <summary>A file the exporter wrote into the archive, with the source it holds.</summary>
    public class ExportFileInfo
    {
        public string Filename { get; set; }
        public Guid CollectionGuid { get; set; }
        public Guid EncoderGuid { get; set; }
        public Guid UsageGuid { get; set; }
        public Guid OriginGuid { get; set; }
        public Guid MediaTypeGuid { get; set; }
        public int SourceId { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public long FileSize { get; set; }
        public List<Event> Events { get; set; } = new List<Event>();
        // The file's protection and encryption, as the archive's file rows keep them (unprotected by default).
        public int ProtectionStatus { get; set; } = 1;
        public DateTime? ProtectionDateTime { get; set; }
        public bool InfiniteProtection { get; set; }
        public bool Encrypted { get; set; }
    }

    public class ExportFileCreatedEventArgs : EventArgs
    {
        public ExportFileCreatedEventArgs(ExportFileInfo fileInfo, DateTime startTime) { FileInfo = fileInfo; StartTime = startTime; }
        public ExportFileInfo FileInfo { get; }
        public DateTime StartTime { get; }
    }

    public class ExportFileClosedEventArgs : EventArgs
    {
        public ExportFileClosedEventArgs(ExportFileInfo fileInfo, Guid archiveSource) { FileInfo = fileInfo; ArchiveSource = archiveSource; }
        public ExportFileInfo FileInfo { get; }

        /// <summary>The archiver the file's video came from.</summary>
        public Guid ArchiveSource { get; }
    }

    public class ExportCollectionEventsEventArgs : EventArgs
    {
        public ExportCollectionEventsEventArgs(UniqueSource source, List<Lantedor.Video.IO.IG64Event> collectionEvents)
        {
            Source = source;
            CollectionEvents = collectionEvents;
        }

        public UniqueSource Source { get; }
        public List<Lantedor.Video.IO.IG64Event> CollectionEvents { get; }
    }

    public class ExportStatisticsEventArgs : EventArgs
    {
        public ExportStatisticsEventArgs(long totalBytesTransfered, double exportPercentComplete, double bitRate)
        {
            TotalBytesTransfered = totalBytesTransfered;
            ExportPercentComplete = exportPercentComplete;
            BitRate = bitRate;
        }

        public long TotalBytesTransfered { get; }
        public double ExportPercentComplete { get; }

        /// <summary>In bits a second.</summary>
        public double BitRate { get; }
    }

    public class ExportFilesCompletedEventArgs : EventArgs
    {
        public ExportFilesCompletedEventArgs(Guid archiveSource, List<ExportFileInfo> files, Dictionary<UniqueSource, DateTime> lastFileEndTimes, List<Lantedor.Video.IO.IG64Event> collectionEvents)
        {
            ArchiveSource = archiveSource;
            Files = files;
            LastFileEndTimes = lastFileEndTimes;
            CollectionEvents = collectionEvents;
        }

        /// <summary>The archiver the files' video came from.</summary>
        public Guid ArchiveSource { get; }
        public List<ExportFileInfo> Files { get; }

        /// <summary>Per source, the end of the last file completed (MinValue: none).</summary>
        public Dictionary<UniqueSource, DateTime> LastFileEndTimes { get; }
        public List<Lantedor.Video.IO.IG64Event> CollectionEvents { get; }
    }

    /// <summary>The media session an export runs in, with the security it presents.</summary>
    public class MediaContext
    {
        public MediaContext(string name)
        {
            Name = name;
        }

        public string Name { get; }
        public object SecurityInfo { get; set; }
    }

    public sealed class TricklingExporterEngine : IDisposable
    {
        private readonly LeakyBucket m_bucket;

        public TricklingExporterEngine(string friendlyName, MediaContext context, bool isBackup, bool allowSecondHand, LeakyBucket bucket)
        {
            FriendlyName = friendlyName;
            Context = context;
            IsBackup = isBackup;
            AllowSecondHand = allowSecondHand;
            m_bucket = bucket;
        }

        public string FriendlyName { get; }
        public MediaContext Context { get; }
        public bool IsBackup { get; }
        public bool AllowSecondHand { get; }

        public event EventHandler<ExportEndedEventArgs> ExportEnded;
        public event EventHandler<ExportFileCreatedEventArgs> FileCreated;
        public event EventHandler<ExportFileClosedEventArgs> FileClosed;
        public event EventHandler<ExportCollectionEventsEventArgs> CollectionEventsReceived;
        public event EventHandler<ExportStatisticsEventArgs> StatisticsReceived;

        /// <summary>Whether the last statistics of the export were sent.</summary>
        public bool StatisticsCompleted { get; private set; }
        public event EventHandler<ExportFilesCompletedEventArgs> FilesCompleted;

        /// <summary>A callflow whose result is the owners reached with their sources: none here.</summary>
        public IEnumerator<IContinuation> ConnectToAvailableArchiveSources(object streamEndPoint, Guid agentId, object filter = null)
        {
            yield return new CallFlowReturn(new List<KeyValuePair<ExportArchiveOwner, List<Source>>>());
        }

        /// <summary>Keeps the ranges as given (no owner is reached to narrow them to its sequences).</summary>
        public void UpdateRanges(ExportRanges ranges, ExportRanges rangesNotFiltered, object sequenceFilter, object timezone, CancellationToken cancelToken,
            int minimumTimeBetweenSequencesSec, bool isFederated, int userLevel)
        {
            if (rangesNotFiltered != null)
                foreach (var range in ranges)
                    rangesNotFiltered.Set(range.Owner, range.Source, range.Ranges.ToList());
        }

        /// <summary>Exports the ranges and waits for the end: no owner answers, so nothing is written.</summary>
        public ExportResult ExportSync(ArchiverTransferConfiguration configuration, ExportRanges ranges, TimeSpan availableTime, CancellationToken cancelToken,
            Dictionary<UniqueSource, HashSet<DateTimeRange>> lastOwnedSequenceEndTimePerSource = null)
        {
            var result = cancelToken.IsCancellationRequested ? ExportResult.Aborted : ranges.Any(r => r.Ranges.Count > 0) ? ExportResult.NoFootage : ExportResult.Success;
            StatisticsCompleted = true;
            StatisticsReceived?.Invoke(this, new ExportStatisticsEventArgs(0, 100, 0));
            FilesCompleted?.Invoke(this, new ExportFilesCompletedEventArgs(Guid.Empty, new List<ExportFileInfo>(),
                ranges.ToDictionary(r => r.Source, r => DateTime.MinValue), new List<Lantedor.Video.IO.IG64Event>()));
            ExportEnded?.Invoke(this, new ExportEndedEventArgs(result));
            return result;
        }

        public void Dispose()
        {
            ExportEnded = null;
            FileCreated = null;
            FileClosed = null;
            CollectionEventsReceived = null;
            StatisticsReceived = null;
            FilesCompleted = null;
        }
    }
}
