/*
 * Plays back a queue of downloaded files, each holding a run of video frames, as one continuous
 * frame stream. Files enter through AddFile into a list ordered by start time. OpenNextFile moves
 * the earliest one into the reader and puts the file just finished into a list of played files.
 * GetFrame reads frames from the reader, switching files at the end of the data and blocking for a
 * new file when none is queued. Reset and Seek rebuild the queue from the played and pending files
 * so playback can restart from the earliest file still on disk.
 */
namespace GarvoNo.Sdk.Playback
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;

    using UnitDriverBase;

    internal sealed class FileStreamManager : DebugTraceBase
    {
        #region Constants

        /// <summary>
        /// Seconds before the current file's end time at which GetFrame raises NearEndReached, at
        /// most once per file.
        /// </summary>
        private const int EndTimeThreshold = 5;

        /// <summary>
        /// Size of the reusable read buffer; a frame's header and data must fit in it together, and
        /// GetFrame throws for frames that would not.
        /// </summary>
        private const int InternalBufferSize = 50000; // 50 KB

        #endregion

        #region Fields

        /// <summary>
        /// Reused by every GetFrame call, which copies each frame out before returning because the
        /// next read overwrites it.
        /// </summary>
        private readonly byte[] m_dataBuffer = new byte[InternalBufferSize];

        /// <summary>
        /// Files not yet opened, keyed and ordered by start time; it is also the lock object shared
        /// by the public methods. A second file with the same start time makes SortedList.Add
        /// throw.
        /// </summary>
        private readonly SortedList<DateTime, DownloadedFile> m_pendingDownloads;

        /// <summary>
        /// Files already played, kept on disk so Reset can replay them; Close deletes them, and so
        /// does a Seek that lands inside the retained files.
        /// </summary>
        private readonly SortedList<DateTime, DownloadedFile> m_oldDownloads;

        /// <summary>
        /// Set by AddFile and waited on by OpenNextFile when no file is queued and the caller
        /// allows blocking.
        /// </summary>
        private readonly ManualResetEvent m_waitForFile = new ManualResetEvent(false);

        /// <summary>
        /// The file the reader is open on; it stays set after its reader closes until the next file
        /// replaces it or Close or Reset move it to the played list.
        /// </summary>
        private DownloadedFile m_currentFile;

        private FileStream m_fileReader;

        /// <summary>
        /// Cleared each time OpenNextFile opens a file, so the near-end event fires at most once
        /// per file.
        /// </summary>
        private bool m_isNearEndReachedRaised;

        /// <summary>
        /// Sequence id from the latest accepted AddFile call, returned in NearEndReached;
        /// PlaybackController compares it with its own id to drop events from an earlier sequence.
        /// </summary>
        private int m_sequenceId;

        #endregion

        #region Constructors

        public FileStreamManager()
        {
            m_pendingDownloads = new SortedList<DateTime, DownloadedFile>();
            m_oldDownloads = new SortedList<DateTime, DownloadedFile>();
        }

        #endregion

        #region Events

        public event EventHandler<FileStreamNearEndReached> NearEndReached;

        #endregion

        #region Public Properties

        /// <summary>
        /// Counts only queued files; the file being read is not included.
        /// </summary>
        public int FileCount => m_pendingDownloads.Count;

        #endregion

        #region Methods

        protected override void Dispose(bool disposing)
        {
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    if (m_fileReader != null)
                    {
                        m_fileReader.Dispose();
                    }
                }

                m_isDisposed = true;
            }
        }

        public void AddFile(DownloadedFile file, int sequenceId)
        {
            lock (m_pendingDownloads)
            {
                // A file starting earlier than the file being read is dropped. For example, if the
                // current file starts at 10:00:20, a file starting at 10:00:10 is rejected. Only
                // accepted files update the stored sequence id.
                if (m_currentFile != null && m_currentFile.StartTime > file.StartTime)
                {
                    FireOnDebugInfo("FileStreamManager Rejecting {0} file in sequence.", file.Name);
                    return;
                }

                FireOnDebugInfo("FileStreamManager Adding {0} file in sequence.", file.Name);
                m_sequenceId = sequenceId;
                m_pendingDownloads.Add(file.StartTime, file);

                // Signalled inside the lock, with the file in the list, so a reader that takes the
                // file cannot be left this signal once the list is empty again.
                m_waitForFile.Set();
            }
        }

        /// <summary>
        /// Closes the reader and deletes every pending, played and current file from disk, then
        /// empties both lists and clears the wait signal. If a delete throws, the remaining deletes
        /// are skipped, but the lists are still cleared.
        /// </summary>
        public void Close()
        {
            lock (m_pendingDownloads)
            {
                if (m_fileReader != null)
                {
                    m_fileReader.Close();
                    m_fileReader.Dispose();
                    m_fileReader = null;
                }

                try
                {
                    // Put back current file with old file if needed
                    if (m_currentFile != null)
                    {
                        // The current file is moved to the played list so the loops below delete
                        // it as well.
                        m_oldDownloads.Add(m_currentFile.StartTime, m_currentFile);
                        m_currentFile = null;
                    }

                    // Delete all pending and old downloads.
                    foreach (var pair in m_pendingDownloads)
                    {
                        File.Delete(pair.Value.Name);
                    }

                    foreach (var pair in m_oldDownloads)
                    {
                        File.Delete(pair.Value.Name);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                m_pendingDownloads.Clear();
                m_oldDownloads.Clear();
                m_waitForFile.Reset();
                m_currentFile = null;
            }
        }

        /// <summary>
        /// Rewinds playback to the earliest file still held: the current, pending and played files
        /// are merged into the pending list in start-time order, and the first one is reopened.
        /// With no files held, nothing is reopened.
        /// </summary>
        public void Reset()
        {
            lock (m_pendingDownloads)
            {
                // Put back current file with old file if needed
                if (m_currentFile != null)
                {
                    m_oldDownloads.Add(m_currentFile.StartTime, m_currentFile);
                    m_currentFile = null;
                }

                // Put back pending files to old one, mix will be taken care by seek.
                foreach (var pair in m_pendingDownloads)
                {
                    // Both lists are keyed by start time, so a pending file with the same start
                    // time as a played one makes this Add throw.
                    m_oldDownloads.Add(pair.Key, pair.Value);
                }

                m_pendingDownloads.Clear();

                // Setup ordered pendingDownload list
                foreach (var pair in m_oldDownloads)
                {
                    // Copying back from the sorted played list leaves the pending list holding
                    // every file, with the earliest first.
                    m_pendingDownloads.Add(pair.Key, pair.Value);
                }

                m_oldDownloads.Clear();

                if (m_pendingDownloads.Count > 0)
                {
                    Open();
                }
            }
        }

        /// <summary>
        /// Seek to the wanted time.
        /// </summary>
        /// <param name="seekTime">The seek time.</param>
        /// <returns></returns>
        public bool Seek(DateTime seekTime)
        {
            var result = false;
            lock (m_pendingDownloads)
            {
                // Rewinds to the earliest held file, then reads forward frame by frame without
                // blocking. The frames read here are discarded, including the first one past
                // seekTime, so the next GetFrame returns the frame after it.
                Reset();

                if (m_fileReader != null)
                {
                    for (CaldaroVideoFrame frame = GetFrame(false); frame != null; frame = GetFrame(false))
                    {
                        if (frame.Timestamp > seekTime)
                        {
                            // Success means the file being read when the first later frame appears
                            // covers seekTime; for example, a file spanning 10:00:00 to 10:00:10
                            // covers a seek to 10:00:04. If no frame is later than seekTime, the
                            // loop ends on null and the result stays false.
                            result = m_currentFile.StartTime <= seekTime && m_currentFile.EndTime >= seekTime;
                            break;
                        }
                    }

                    // Files passed over during the scan are now in the played list; once the
                    // position is found they are deleted, so a later Reset starts from the file
                    // holding the seek point.
                    if (result)
                    {
                        try
                        {
                            foreach (var pair in m_oldDownloads)
                            {
                                File.Delete(pair.Value.Name);
                            }
                        }
                        catch (Exception)
                        {
                            // ignored
                        }

                        m_oldDownloads.Clear();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Requires an open reader, as left by Open, Reset or a file switch. It reads a fixed-size
        /// header, then the data size the header gives, and returns a copy of the frame. Short
        /// reads and out-of-range sizes throw.
        /// </summary>
        public CaldaroVideoFrame GetFrame(bool waitForNextFile = true)
        {
            var dataSize = m_fileReader.Read(m_dataBuffer, 0, CaldaroFrameInfo.HeaderSize);

            // Zero bytes means the end of the current file, so the next file is opened. The retry
            // call passes no argument, so it blocks for a new file if the queue is empty.
            if (dataSize == 0)
            {
                FireOnDebugInfo("FileStreamManager GetFrame size 0");
                OpenNextFile(waitForNextFile);
                if (m_fileReader != null)
                {
                    return GetFrame();
                }

                return null;
            }

            if (dataSize != CaldaroFrameInfo.HeaderSize)
            {
                throw new Exception("Invalid data");
            }

            var frameInfo = CaldaroFrameInfo.GetFrameInfo(m_dataBuffer);
            // A header with sequence number 0 and data size 0 marks the end of a file's frames
            // even if bytes follow, and is handled like the end of the data.
            if (frameInfo.SequenceNumber == 0 && frameInfo.DataSize == 0)
            {
                FireOnDebugInfo("FileStreamManager GetFrame goto next file");
                OpenNextFile(waitForNextFile);
                if (m_fileReader != null)
                {
                    return GetFrame();
                }

                return null;
            }

            // Header and data must fit in the buffer together: with the 50000-byte buffer, the
            // data may be at most 50000 minus the header size.
            if (frameInfo.DataSize < 0 || frameInfo.DataSize > InternalBufferSize - CaldaroFrameInfo.HeaderSize)
            {
                throw new Exception("Invalid data");
            }

            dataSize = m_fileReader.Read(m_dataBuffer, CaldaroFrameInfo.HeaderSize, frameInfo.DataSize);

            if (dataSize != frameInfo.DataSize)
            {
                throw new Exception("Invalid data");
            }

            // FullFrameSize bytes are copied from the start of the buffer, so this size is checked
            // against the whole buffer length.
            if (frameInfo.FullFrameSize < 0 || frameInfo.FullFrameSize > InternalBufferSize)
            {
                throw new Exception("Invalid data");
            }

            var dataBuffer = new byte[frameInfo.FullFrameSize];
            Buffer.BlockCopy(m_dataBuffer, 0, dataBuffer, 0, frameInfo.FullFrameSize);

            var result = new CaldaroVideoFrame(dataBuffer);
            // Only reads that may wait raise the event, so a Seek scan does not raise it for
            // frames of the file it starts in. For example, with the current file ending at
            // 10:00:30, a frame at 10:00:26 is 4 seconds from the end, which is under the 5-second
            // threshold, so the event fires once for that file.
            if (waitForNextFile)
            {
                if ((m_currentFile.EndTime - result.Timestamp).TotalSeconds < EndTimeThreshold
                    && !m_isNearEndReachedRaised)
                {
                    m_isNearEndReachedRaised = true;
                    NearEndReached?.Invoke(this, new FileStreamNearEndReached(m_currentFile.EndTime, m_sequenceId));
                }
            }

            return result;
        }

        /// <summary>
        /// Drops any open reader and opens the earliest pending file, blocking until AddFile
        /// supplies one if none is queued. The signal is cleared afterwards because the file it
        /// announced has already been taken.
        /// </summary>
        public void Open()
        {
            lock (m_pendingDownloads)
            {
                if (m_fileReader != null)
                {
                    m_fileReader.Close();
                    m_fileReader.Dispose();
                    m_fileReader = null;
                }

                OpenNextFile();
                m_waitForFile.Reset();
            }
        }

        /// <summary>
        /// Steps to the next file in start order: it closes the previous reader, moves the current
        /// file to the played list and opens the earliest pending file. With no file queued, it
        /// either returns with the reader null or blocks until AddFile signals.
        /// </summary>
        private void OpenNextFile(bool waitForNextFile = true)
        {
            if (m_fileReader != null)
            {
                m_fileReader.Close();
                m_fileReader.Dispose();
                m_fileReader = null;
            }

            var pendingDownloadCount = 0;
            lock (m_pendingDownloads)
            {
                pendingDownloadCount = m_pendingDownloads.Count;
            }

            if (pendingDownloadCount == 0)
            {
                FireOnDebugInfo("No more files in sequence.");
                if (!waitForNextFile)
                {
                    return;
                }

                m_waitForFile.WaitOne();
            }

            // The signal is cleared before a file is taken, so the next wait needs a further
            // AddFile to wake it.
            m_waitForFile.Reset();
            lock (m_pendingDownloads)
            {
                if (m_currentFile != null)
                {
                    m_oldDownloads.Add(m_currentFile.StartTime, m_currentFile);
                }

                var nextFile = m_pendingDownloads.Values[0];
                m_pendingDownloads.RemoveAt(0);

                if (nextFile != null)
                {
                    FireOnDebugInfo("FileStreamManager Opening file {0}.", nextFile.Name);

                    m_currentFile = nextFile;
                    m_isNearEndReachedRaised = false;
                    m_fileReader = File.OpenRead(m_currentFile.Name);
                }
            }
        }

        #endregion
    }
}
