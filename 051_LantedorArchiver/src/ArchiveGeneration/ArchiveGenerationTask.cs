/*
 * Generates one camera's archive for the configured time range. The constructor cuts the range
 * into recording sequences separated by pauses and packs them into blocks no longer than the
 * maximum block size, and StepCount counts these blocks. Generate handles block by block: the
 * writer supplies the archive, the indexer creates a candidate entry, the writer writes and the
 * indexer finalizes. On full success it adds bookmarks and a recording event; on failure or revert
 * it deletes every archive indexed in that run. Abort can arrive from another thread, and
 * m_lockDone makes Abort and the end of Generate agree on who deletes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Diagnostics.Logging;
using Lantedor.StreamManagement.Playback.Data;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Archiver.Common.Configuration;

namespace Lantedor.Archiver.ArchiveGeneration
{
    internal class ArchiveGenerationTask<T> : IArchiveGenerationTask where T : ArchiveVideoFileBase
    {
        readonly IInstanceLogger m_logger;
        /// <summary>
        /// Seconds. A pause shorter than this, or a frequency below MinimumPauseFrequency, makes
        /// ComputeSequences write the range without pauses.
        /// </summary>
        const int MinimumPauseLength = 5;
        const int MinimumPauseFrequency = 10;

        /// <summary>
        /// Whichever of Abort and the end of Generate takes this lock second sees the other's
        /// state. Nulling m_persistedArchives after a deletion keeps the archives from being
        /// deleted twice.
        /// </summary>
        object m_lockDone = new object();
        readonly IArchiveWriter<T> m_writer;
        readonly ArchiveIndexerBase<T> m_indexer;
        readonly ArchiveGenerationConfiguration m_archiveGenerationConfiguration;
        /// <summary>
        /// Archives indexed during the current Generate. It is null after they are deleted.
        /// </summary>
        List<T> m_persistedArchives;
        readonly TimeSpan m_maximumBlockSize;
        readonly List<ArchiveBlock> m_blocks;
        bool m_done;
        bool m_revert;
        bool m_aborted;

        public int StepCount => m_blocks.Count;

        /// <summary>
        /// Index of the block in progress. After a full run it equals StepCount, and after a break
        /// it stays on the failing or aborted block.
        /// </summary>
        public int CurrentStepIndex { get; private set; }

        /// <summary>
        /// Start equal to End is accepted and yields zero blocks. The blocks are computed once here
        /// from the configuration and reused by every Generate.
        /// </summary>
        public ArchiveGenerationTask(IArchiveWriter<T> writer,
                                     ArchiveIndexerBase<T> indexer,
                                     ArchiveGenerationConfiguration archiveGenerationConfiguration,
                                     TimeSpan maximumBlockSize)
        {
            CurrentStepIndex = 0;

            if (maximumBlockSize <= TimeSpan.Zero)
            {
                throw new ArgumentException(
                    string.Format("Maximum block size must be larger than zero, was {0}.", maximumBlockSize));
            }

            if (archiveGenerationConfiguration.End < archiveGenerationConfiguration.Start)
            {
                throw new ArgumentException(
                    string.Format("Start time must be lower than end time. {0} vs {1}", archiveGenerationConfiguration.Start, archiveGenerationConfiguration.End));
            }

            m_writer = writer;
            m_indexer = indexer;
            m_archiveGenerationConfiguration = archiveGenerationConfiguration;
            m_maximumBlockSize = maximumBlockSize;
            m_logger = GlobalLogManager.CreateInstanceLogger(this);
            m_blocks = CalculateWorkTasks();
        }

        /// <summary>
        /// Flags are set before the lock, so a running Generate stops after its current block. If
        /// Generate already finished, a revert deletes its archives here, even those that already
        /// got a recording event.
        /// </summary>
        public void Abort(bool revert)
        {
            m_revert = revert;
            m_aborted = true;

            lock (m_lockDone)
            {
                if (m_done && m_revert && m_persistedArchives != null)
                {
                    m_indexer.DeleteIndexedArchives(m_persistedArchives);
                    m_persistedArchives = null;
                }
            }
        }

        public void Generate()
        {
            bool isSuccessful = true;

            // Each run starts with a fresh list and an unfinished state.
            m_done = false;
            // The archive is recorded once its index entry is created, so a block that fails
            // partway through is reverted with the others.
            m_persistedArchives = new List<T>();

            CurrentStepIndex = 0;
            while (CurrentStepIndex < m_blocks.Count)
            {
                var block = m_blocks[CurrentStepIndex];

                try
                {
                    // Steps run in this order so each archive is added to m_persistedArchives
                    // right after its candidate entry exists, before anything is written.
                    var persistedArchive = m_writer.GetPersistedArchive(block);
                    m_logger.TraceDebug("Persisted archive obtained for block : {0}", block);

                    m_indexer.InitializeIndexingArchive(persistedArchive);
                    m_persistedArchives.Add(persistedArchive);
                    m_logger.TraceDebug("Candidate index created for block : {0}", block);

                    m_writer.Write(block);
                    m_logger.TraceDebug("Archive written for block : {0}", block);

                    m_indexer.FinalizeIndexingArchive(persistedArchive);

                }
                catch (Exception ex)
                {
                    // The failing block's archive may already be in the list. Setting m_revert
                    // makes the end of Generate delete it along with every earlier archive of this
                    // run.
                    m_logger.TraceWarning("Archive generation failed with exception {0} for block : {1}", ex, block);
                    isSuccessful = false;
                    m_revert = true;
                    break;
                }

                // Abort is only checked between blocks, so a block that is being written is
                // completed first.
                if (m_aborted)
                {
                    isSuccessful = false;
                    break;
                }

                CurrentStepIndex++;
            }

            // Bookmarks are added only when every block succeeded.
            if (isSuccessful)
            {
                m_logger.TraceInformation("Archive writing finished.");
                m_logger.TraceInformation("Indexes finalized for {0} archives.", m_persistedArchives.Count);

                ExecuteInsertBookmarks();
                m_logger.TraceInformation("Bookmarks inserted.");

            }

            lock (m_lockDone)
            {
                m_done = true;
                if (m_revert)
                {
                    // The revert path returns before the recording event is inserted.
                    m_indexer.DeleteIndexedArchives(m_persistedArchives);
                    m_persistedArchives = null;
                    return;
                }
                // Reached after a full run or after an abort without revert. In the latter case
                // the event covers the blocks written up to and including the aborted one.
                m_indexer.InsertRecordingEvent(m_persistedArchives);
            }
        }

        public bool IsArchiveExistent()
        {
            return m_indexer.IsArchiveExistent(
                m_archiveGenerationConfiguration.Start,
                m_archiveGenerationConfiguration.End);
        }

        //Private Methods

        List<ArchiveBlock> CalculateWorkTasks()
        {
            // Empty blocks are filtered out, so StepCount counts only blocks that hold time.
            var dateTimeRanges = ComputeSequences();

            return ComputeBlocks(dateTimeRanges).Where(block => !block.IsEmpty()).ToList();
        }

        /// <summary>
        /// Packs ranges greedily. tmp's start advances by whatever length AddSequence accepted, and
        /// while part of it is left, the current block is closed and a new one begins. For example,
        /// if a block accepts 20 minutes of a 30-minute range, the last 10 minutes go into the next
        /// block.
        /// </summary>
        List<ArchiveBlock> ComputeBlocks(IEnumerable<DateTimeRange> sequences)
        {
            var blocks = new List<ArchiveBlock>();
            var currentBlk = new ArchiveBlock(m_maximumBlockSize);

            foreach (var sequence in sequences)
            {
                var tmp = new DateTimeRange(sequence);

                while (tmp.SpanBetweenBoundaries != TimeSpan.Zero)
                {
                    var sequenceLength = currentBlk.AddSequence(tmp);
                    tmp.StartTime += sequenceLength;

                    if (tmp.SpanBetweenBoundaries != TimeSpan.Zero)
                    {
                        blocks.Add(currentBlk);
                        currentBlk = new ArchiveBlock(m_maximumBlockSize);
                    }
                }
            }
            // The last partly filled block is kept.
            if (!currentBlk.IsEmpty())
            {
                blocks.Add(currentBlk);
            }

            return blocks;
        }

        /// <summary>
        /// Splits the range into recording periods. For example, Start 10:00, End 10:25, frequency
        /// 10 min and pause 5 min give 10:00–10:10 and 10:15–10:25, and the loop ends because the
        /// next start, 10:30, is past End.
        /// </summary>
        List<DateTimeRange> ComputeSequences()
        {
            // We have to write all in 1 go to have no gaps in the video.
            if (m_archiveGenerationConfiguration.ArchivingPauseFrequency.TotalSeconds < MinimumPauseFrequency
                || m_archiveGenerationConfiguration.ArchivingPauseLength.TotalSeconds < MinimumPauseLength)
            {
                return new List<DateTimeRange>
                       {
                           new DateTimeRange(m_archiveGenerationConfiguration.Start, m_archiveGenerationConfiguration.End)
                       };
            }

            var sequences = new List<DateTimeRange>();
            var startDateTime = m_archiveGenerationConfiguration.Start;
            while (startDateTime < m_archiveGenerationConfiguration.End)
            {
                var endDateTime = startDateTime + m_archiveGenerationConfiguration.ArchivingPauseFrequency;
                // The last period is clipped to End.
                if (endDateTime > m_archiveGenerationConfiguration.End)
                {
                    endDateTime = m_archiveGenerationConfiguration.End;
                }

                sequences.Add(new DateTimeRange(startDateTime, endDateTime));
                // The pause is skipped and left without video.
                startDateTime = endDateTime + m_archiveGenerationConfiguration.ArchivingPauseLength;
            }
            return sequences;
        }

        /// <summary>
        /// Produced lazily, with Start included and End excluded. For example, a 1-minute frequency
        /// over 10:00–10:03 yields 10:00, 10:01 and 10:02.
        /// </summary>
        IEnumerable<DateTime> CreateBookmarksEnumerable()
        {
            var bookmarkDateTime = m_archiveGenerationConfiguration.Start;
            while (bookmarkDateTime < m_archiveGenerationConfiguration.End)
            {
                yield return bookmarkDateTime;
                bookmarkDateTime = bookmarkDateTime + m_archiveGenerationConfiguration.BookmarkFrequency;
            }
        }

        void ExecuteInsertBookmarks()
        {
            // A frequency of 10 seconds or less, including zero, adds no bookmarks. This also
            // keeps the enumerator from looping on a step that does not advance.
            if (m_archiveGenerationConfiguration.BookmarkFrequency > TimeSpan.FromSeconds(10))
            {
                m_indexer.AddBookmarks(CreateBookmarksEnumerable());
            }
        }
    }
}
