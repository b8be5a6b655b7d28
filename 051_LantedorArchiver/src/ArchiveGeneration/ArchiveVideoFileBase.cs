/*
 * Describes one archive file being generated: its path, the root drive derived from the path, the
 * time ranges it covers and its size. GetVideoFile turns it into a VideoFile record for indexing,
 * together with the protection settings passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.StreamManagement.Playback.Data;

namespace Lantedor.Archiver.ArchiveGeneration
{
    internal abstract class ArchiveVideoFileBase
    {
        protected readonly List<Lantedor.DateTimeRange> m_sequences;
        protected readonly string m_filePath;
        protected readonly string m_drive;

        /// <summary>
        /// Reads the current times and size when called, so a FileSize set after construction is
        /// reflected. LostDateTime is always DateTime.MinValue.
        /// </summary>
        public VideoFile GetVideoFile(DateTime protectionEndDate, bool isProtectionInfinite, int protectionStatus, bool encrypted)
        {
            return new VideoFile
                   {
                       StartTime = this.StartTime,
                       EndTime = this.EndTime,
                       FilePath = this.FilePath,
                       Drive = this.Drive,
                       FileSize = this.FileSize,
                       LostDateTime = DateTime.MinValue,
                       ProtectionEndDate = protectionEndDate,
                       IsProtectionInfinite = isProtectionInfinite,
                       ProtectionStatus = protectionStatus,
                       Encrypted = encrypted
                   };
        }

        /// <summary>
        /// The drive root gets a trailing backslash, so a path like "D:file" gives "D:\". A
        /// relative path gives an empty root, which is kept as is. StartTime and EndTime are the
        /// earliest start and latest end of the sequences, so an empty list throws from Min.
        /// </summary>
        protected ArchiveVideoFileBase(string filePath, List<Lantedor.DateTimeRange> sequences)
        {
            m_filePath = filePath;
            m_drive = Path.GetPathRoot(m_filePath);

            if (!string.IsNullOrEmpty(m_drive) && !m_drive.EndsWith("\\"))
            {
                m_drive += "\\";
            }

            m_sequences = sequences;
            StartTime = m_sequences.Min(x => x.StartTime);
            EndTime = m_sequences.Max(x => x.EndTime);
            FileSize = 0;
        }

        public List<Lantedor.DateTimeRange> Sequences => m_sequences;

        public string Drive => m_drive;

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public string FilePath => m_filePath;

        /// <summary>
        /// Starts at 0 and can be set afterwards.
        /// </summary>
        public long FileSize { get; set; }
    }
}
