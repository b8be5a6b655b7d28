/*
 * Writes each ArchiveBlock as one G64 video file through VideoFileGenerator. Write and
 * GetPersistedArchive both call GetPath, so the ArchiveVideoFile returned for a block points at
 * the file that Write produces. The path comes from the drive list, the camera name and the first
 * sequence's start time in the local time zone.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.VideoGeneration;
using Lantedor.VideoSurveillance.Common;
using Lantedor;

namespace Lantedor.Archiver.ArchiveGeneration
{
    class VideoFileArchiveWriter : IArchiveWriter<ArchiveVideoFile>
    {
        private readonly List<string> m_drives;
        private readonly Guid m_videoEncoderId;
        private readonly Guid m_originId;
        private readonly string m_cameraName;
        private readonly int m_frameRate;
        private readonly int m_bitRate;
        private readonly VideoFileGenerator m_generator;

        /// <summary>
        /// Only cameraName is checked; the drive list and the rates are stored as given.
        /// </summary>
        public VideoFileArchiveWriter(List<string> drives, Guid videoEncoderId, Guid originId, string cameraName, int frameRate, int bitRate)
        {
            Guard.ArgumentNotNullOrEmptyString(cameraName, "cameraName");

            m_drives = drives;
            m_videoEncoderId = videoEncoderId;
            m_originId = originId;
            m_cameraName = cameraName;
            m_frameRate = frameRate;
            m_bitRate = bitRate;
            m_generator = new VideoFileGenerator();
        }

        public ArchiveVideoFile GetPersistedArchive(ArchiveBlock block)
        {
            return new ArchiveVideoFile(GetPath(block), block.Sequences);
        }

        public void Write(ArchiveBlock block)
        {
            // The header names the local time zone, the one GetPath dates the file in.
            ulong timezoneIndex;
            OmnicastTimezoneHashGenerator.TryGenerateOmnicastTimezoneHash(TimeZoneInfo.Local.Id, out timezoneIndex);
            var archiveFileInfo = new G64FileInfo
            {
                EncoderGuid = m_videoEncoderId,
                EncoderName = m_cameraName,
                CollectionGuid = m_videoEncoderId,
                CollectionName = m_cameraName,
                UsageGuid = StreamingType.Archiving,
                OriginGuid = m_originId,
                MediaTypeGuid = StreamingType.Video,
                OcTimeZoneInfo = new OCTimeZoneInfo { DaylightDate = new ushort[4], StandardDate = new ushort[4], TimezoneIndex = timezoneIndex }
            };
            var filePath = GetPath(block);
            var fileName = Path.GetFileName(filePath);
            var fileParams = new VideoFileParameters(VideoScenario.Archiving, m_frameRate, m_bitRate, Path.GetDirectoryName(filePath), archiveFileInfo);

            foreach (var sequence in block.Sequences)
            {
                // Every sequence is added under the same path, so a block always becomes a single
                // file.
                fileParams.AddSequence(filePath, sequence);
            }

            var result = m_generator.BeginGenerateFile(fileParams, ar => { }, fileName);
            // Blocks until the generator finishes the file; the file name passed above serves only
            // as the async state.
            m_generator.EndGenerateFile(result);
        }

        private string GetPath(ArchiveBlock block)
        {
            // The camera name fills both name arguments. A block with no sequences makes First
            // throw InvalidOperationException.
            return ArchivePathUtilities.BuildArchiveFullPath(m_drives, m_cameraName, m_cameraName, StreamingType.Video, block.Sequences.First().StartTime, TimeZoneInfo.Local);
        }
    }
}
