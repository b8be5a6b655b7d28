using System;
using System.Xml.Serialization;

using Lantedor.Memory;
using Lantedor.Video.IO;
using Lantedor.Utils;

namespace Lantedor.StreamManagement.Playback.Data
{
    /// <summary>
    /// A class representing an archive file
    /// </summary>
    public class VideoFile : ArchiverPersistenceData<VideoFile>
    {
        public string Drive { get; set; }

        public DateTime EndTime { get; set; }

        public string FilePath { get; set; }

        public long FileSize { get; set; }

        public bool IsProtectionInfinite { get; set; }

        public DateTime LostDateTime { get; set; }

        public DateTime ProtectionEndDate { get; set; }

        public int ProtectionStatus { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>
        /// Source is left out of the XML, so it is null after deserialization.
        /// </summary>
        [XmlIgnore]
        public Source Source { get; set; }

        public bool Encrypted { get; set; }

        /// <summary>
        /// Parameterless constructor for XmlSerializer.
        /// </summary>
        public VideoFile()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoFile"/> class.
        /// </summary>
        /// <param name="start">The start.</param>
        /// <param name="end">The end.</param>
        /// <param name="protectionEnd">The protection end.</param>
        /// <param name="path">The path.</param>
        /// <param name="drive">The drive.</param>
        /// <param name="size">The size.</param>
        /// <param name="fInfProtec">if set to <c>true</c> [f inf protec].</param>
        /// <param name="nProtectStatus">The n protect status.</param>
        /// <param name="dateLost">The date lost.</param>
        public VideoFile(DateTime start, DateTime end, DateTime protectionEnd, string path, string drive, long size,
                         bool fInfProtec, int nProtectStatus, DateTime dateLost, bool encrypted = false)
        {
            StartTime = start;
            EndTime = end;
            ProtectionEndDate = protectionEnd;
            FilePath = path;
            Drive = drive;
            FileSize = size;
            IsProtectionInfinite = fInfProtec;
            ProtectionStatus = nProtectStatus;
            LostDateTime = dateLost;
            Encrypted = encrypted;
        }

        /// <summary>
        /// A Virtual "new" for testing purposes only
        /// </summary>
        /// <returns></returns>
        public virtual IG64ArchiveReader OpenReader(IBufferPool bufferPool = null)
        {
            // Virtual so that tests can return a fake reader. bufferPool may be null.
            return ArchiveFile.OpenG64Archive(FilePath, bufferPool);
        }

        /// <summary>
        /// A virtual for testing purposes only
        /// </summary>
        /// <returns></returns>
        public virtual bool FileExists()
        {
            return ArchiveFile.Exists(FilePath);
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Remark: do not call StartTime.ToLocalString since we are possibly in the context of
            // archive where the LogTimeKind is forced to be UTC
            return FilePath + "[" + StartTime.ToLogTime() + " -> " + EndTime.ToLogTime() + "]";
        }

    }

}
