// What the file holds is read from the archive formats of Lantedor.Video.IO: a media archive (G64x,
// several sources, with its kind) or one video file (G64, one source, from its header).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.Platform.Interfaces.Video;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.VideoSurveillance.Interfaces.Video
{
    /// <summary>A recorded video file on disk, to be played, converted or exported.</summary>
    public class VideoFile : IVideoFile
    {
        private static readonly string[] VideoExtensions = { ".g64" };
        private static readonly string[] MediaExtensions = { ".g64x" };
        private readonly Dictionary<Guid, string> m_sourceNames = new Dictionary<Guid, string>();
        private bool m_valid;

        /// <exception cref="FileNotFoundException">No file is at <paramref name="path"/>.</exception>
        public VideoFile(string path) : this(path, false)
        {
        }

        /// <exception cref="FileNotFoundException">No file is at <paramref name="path"/>.</exception>
        public VideoFile(string path, bool isReadOnly)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException("No video file at " + path, path);
            Path = System.IO.Path.GetFullPath(path);
            IsReadOnly = isReadOnly;
            FileUrl = new Uri(Path).AbsoluteUri;
            StartTime = DateTime.MaxValue;
            EndTime = DateTime.MaxValue;
            Read();
        }

        public string Path { get; }

        /// <summary>Readers must not change the file.</summary>
        public bool IsReadOnly { get; }

        public string FilePath => Path;
        public string FileUrl { get; set; }
        public long FileSize { get; private set; }
        public DateTime LastFileWriteTime { get; private set; }
        public Guid EntityId { get; private set; }
        public string CameraName { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        /// <summary>The archive formats here keep no zone rules: times are shown in UTC.</summary>
        public TimeZoneInfo TimeZone => TimeZoneInfo.Utc;

        public G64xArchive.ArchiveType ArchiveType { get; private set; }
        public string SpecificData { get; private set; }

        /// <summary>The audit metadata of an export; the archive formats here keep none.</summary>
        public string Metadata { get; private set; }

        public IList<UniqueSource> UniqueSources { get; private set; } = new List<UniqueSource>();

        /// <summary>The archive formats here carry no watermark.</summary>
        public bool Watermarked => false;
        public bool UsesThirdPartyWatermarkingValidation => false;

        public TimeZoneInfo GetTimeZone(Guid collection) => TimeZone;

        public string GetMediaSourceName(Guid mediaSource)
        {
            string name;
            return m_sourceNames.TryGetValue(mediaSource, out name) ? name : CameraName;
        }

        /// <summary>The file was read: an archive or video file with its sources.</summary>
        public bool IsValid() => m_valid;

        /// <summary>The file is still there, unchanged since it was read.</summary>
        public bool CheckFileIntegrity()
        {
            var info = new FileInfo(Path);
            return info.Exists && info.Length == FileSize && info.LastWriteTime == LastFileWriteTime;
        }

        /// <summary>A recorded video file of one source (G64).</summary>
        public static bool IsValidVideoFile(string path) => HasExtension(path, VideoExtensions);

        /// <summary>A media archive of several sources (G64x).</summary>
        public static bool IsValidMediaFile(string path) => HasExtension(path, MediaExtensions);

        /// <summary>A file of a kind the export encrypts (G64, G64x): whether it is, its header says.</summary>
        public static bool IsValidEncryptedVideoFile(string path) => IsValidFilename(path);

        public static bool IsValidFilename(string path) => IsValidVideoFile(path) || IsValidMediaFile(path);

        public override string ToString() => Path;

        private static bool HasExtension(string path, string[] extensions)
        {
            var extension = string.IsNullOrEmpty(path) ? null : System.IO.Path.GetExtension(path);
            return !string.IsNullOrEmpty(extension) && extensions.Contains(extension.ToLowerInvariant());
        }

        private void Read()
        {
            var info = new FileInfo(Path);
            FileSize = info.Length;
            LastFileWriteTime = info.LastWriteTime;
            CameraName = System.IO.Path.GetFileNameWithoutExtension(Path);
            try
            {
                if (IsValidMediaFile(Path))
                    ReadArchive();
                else if (IsValidVideoFile(Path))
                    ReadFile();
            }
            catch (InvalidDataException)
            {
            }
            catch (IOException)
            {
            }
        }

        private void ReadArchive()
        {
            using (var archive = ArchiveFile.OpenG64xArchive(Path))
            {
                ArchiveType = archive.ArchiveType;
                EntityId = archive.EntityId;
                CameraName = archive.EntityName;
                StartTime = archive.StartTime;
                EndTime = archive.EndTime;
                SpecificData = archive.SpecificData;
                UniqueSources = archive.Sources;
                foreach (var source in archive.Sources)
                    m_sourceNames[source.Encoder] = archive.EntityName;
                m_valid = true;
            }
        }

        private void ReadFile()
        {
            using (var reader = ArchiveFile.OpenG64Archive(Path))
            {
                var header = reader.Header;
                if (header.CollectionGuid == Guid.Empty)
                    return;
                EntityId = header.CollectionGuid;
                CameraName = string.IsNullOrEmpty(header.CollectionName) ? CameraName : header.CollectionName;
                UniqueSources = new List<UniqueSource> { new UniqueSource(header.CollectionGuid, header.EncoderGuid, header.UsageGuid, header.OriginGuid, header.MediaTypeGuid) };
                m_sourceNames[header.EncoderGuid] = string.IsNullOrEmpty(header.EncoderName) ? CameraName : header.EncoderName;
                StartTime = ArchiveFileHelper.FindRealStartTime(reader);
                EndTime = ArchiveFileHelper.FindRealEndTime(reader);
                m_valid = true;
            }
        }
    }
}
