/*
 * Generates a synthetic encrypted video archive for an ArchiveBlock and a matching key file for
 * each encryption certificate. Write renders analog-clock bitmaps as JPEG RTP packets,
 * SRTP-encrypts them and appends them to one G64 video file. Whenever more than
 * m_encryptionKeyChangeFrequency seconds have passed since the last key, it generates a new key,
 * loads it into the encrypter and has every KeyWriter record it, encrypted for its certificate, at
 * that frame time. GetPersistedArchive builds the same video and key paths as Write from the first
 * sequence's start time, so both must stay in step. Certificate i always pairs with key path i.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Lantedor.Archiver.Encryption;
using Lantedor.Concurrency;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Metadata;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Rtp;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Security.Cryptography.SRTP;
using Lantedor.StreamManagement.Provider.Playback.Streaming;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using Lantedor.Video.IO.Metadata;
using Lantedor.Video.IO.Metadata.EncryptionSpecificTypes;
using Lantedor.VideoGeneration;
using Lantedor.VideoGeneration.Scenarios;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Enumerations;
using EncryptionKeyInfo = Lantedor.Video.IO.Metadata.EncryptionSpecificTypes.EncryptionKeyInfo;

namespace Lantedor.Archiver.ArchiveGeneration
{
    internal class EncryptedArchiveWriter : IArchiveWriter<EncryptedArchive>
    {
        /// <summary>
        /// Seconds added to the configured key change frequency to get each key's validity, e.g. a
        /// frequency of 300 gives a validity of 360 seconds.
        /// </summary>
        private const int ToleranceKeyUpdate = 60;

        /// <summary>
        /// Owns one G64 key file for one certificate: WriteKey appends one metadata frame per key,
        /// AddDummyFrame marks the end time, and Close finishes the file.
        /// </summary>
        private class KeyWriter : IDisposable
        {
            /// <summary>
            /// Own RTP clock for key frames, separate from the one the JpegGenerator in Write uses
            /// for video.
            /// </summary>
            private readonly RtpTimeComputer m_rtpTimeComputer = new RtpTimeComputer();
            private readonly IBufferPool m_bufferPool;
            private readonly JpegGenerator m_frameBuilder;
            private readonly X509Certificate2 m_certificate;
            private readonly Guid m_videoEncoderId;

            private readonly IG64FileWriter m_encryptionKeysWriter;
            /// <summary>
            /// Next RTP sequence number for key packets; it carries over between WriteKey calls and
            /// wraps from 65535 to 0 as a ushort.
            /// </summary>
            private ushort m_sequenceIndex;

            public KeyWriter(Func<string, G64FileInfo, IG64FileWriter> fileWriterFactory, IBufferPool bufferPool, JpegGenerator frameBuilder, X509Certificate2 certificate, string path, Guid videoEncoderId, string cameraName, Guid originId)
            {
                // The header names the local time zone, the one the key file's path is dated in.
                ulong timezoneIndex;
                OmnicastTimezoneHashGenerator.TryGenerateOmnicastTimezoneHash(TimeZoneInfo.Local.Id, out timezoneIndex);
                // UsageGuid is the certificate's GUID and the media type is EncryptionKey, so each
                // key file is tagged with the certificate its keys are encrypted for.
                var encryptionFileInfo = new G64FileInfo
                {
                    EncoderGuid = videoEncoderId,
                    EncoderName = cameraName,
                    CollectionGuid = videoEncoderId,
                    CollectionName = cameraName,
                    UsageGuid = certificate.GetCertificateGuid(),
                    OriginGuid = originId,
                    MediaTypeGuid = StreamingType.EncryptionKey,
                    OcTimeZoneInfo = new OCTimeZoneInfo { DaylightDate = new ushort[4], StandardDate = new ushort[4], TimezoneIndex = timezoneIndex }
                };
                // The key file is opened here through the factory, so constructing a KeyWriter
                // already creates the file at path.
                m_encryptionKeysWriter = fileWriterFactory(path, encryptionFileInfo);
                m_bufferPool = bufferPool;
                m_frameBuilder = frameBuilder;
                m_certificate = certificate;
                m_videoEncoderId = videoEncoderId;
            }

            public void Close()
            {
                m_encryptionKeysWriter.Close();
            }

            public void Dispose()
            {
                m_encryptionKeysWriter.Dispose();
            }

            /// <summary>
            /// Write a new key in the G64
            /// </summary>
            /// <param name="keyIndex">Key index of the new key</param>
            /// <param name="roc">Roc count to apply to the new key</param>
            /// <param name="newKey">New key</param>
            /// <param name="frameTime">Time to write the key at</param>
            public void WriteKey(uint keyIndex, uint roc, byte[] newKey, DateTime frameTime)
            {
                // Update the rtp timestamp 
                uint rtpTimeStamp = m_rtpTimeComputer.ComputeRtspTimeStamp(frameTime);

                // The same rtpTimeStamp is stored in the frame header and in the SRTP key data
                // below.
                var keyMetadataFrame = new EncryptionKeyFrame
                {
                    Header =
                    {
                        FrameTime = frameTime,
                        IsKeyFrame = true,
                        RtpTimestamp = rtpTimeStamp
                    }
                };

                var specificData = new SRTPEncryptionKeyData(keyIndex, roc, rtpTimeStamp);

                // The whole newKey array is encrypted with this writer's certificate; Write passes
                // the full generated key here, while the encrypter gets only its first 30 bytes.
                var specificEncryptionKeyData = new SpecificEncryptionKeyData(SpecificEncryptionKeyData.EncryptionKeyDataType.SrtpKey, new EncryptionKeyInfo(CertificateManager.Encrypt(newKey, m_certificate)), specificData.Serialize());
                var currentEncryptionCertificateUsageGuid = m_certificate.GetCertificateGuid();
                // Add one minute of tolerance because the intervals can be a little bit erratic.
                var keysValidity = Archiver.Entities.Entities.ArchiverCollection.ArchiverCollectionStaticConfiguration.Instance.EncryptionKeyChangeFrequency + ToleranceKeyUpdate;
                // Thumbprint and usage GUID are wrapped as one-element lists, and the encoder id
                // fills both encoder slots.
                var keyData = new EncryptionKeyData(m_certificate.Thumbprint.ObjectToList(), currentEncryptionCertificateUsageGuid.ObjectToList(), m_videoEncoderId, m_videoEncoderId, specificEncryptionKeyData, TimeSpan.FromSeconds(keysValidity));
                keyMetadataFrame.AddKey(keyData);

                // Sequence numbers continue across keys: if the first key produces 3 packets
                // starting at 0, the next key starts at 3.
                var keyPackets = PacketizeMetadata(keyMetadataFrame.Create(), m_sequenceIndex).ToList();
                m_sequenceIndex += (ushort)keyPackets.Count;
                using (var g64FrameInfo = new G64FrameInfo(new RtpFrame(m_bufferPool, keyPackets)))
                {
                    g64FrameInfo.CompressionType = VideoCompressionType.Metadata;
                    g64FrameInfo.FrameTime = frameTime;
                    g64FrameInfo.KeyFrame = true;
                    m_encryptionKeysWriter.AddFrame(g64FrameInfo);
                }
            }

            /// <summary>
            /// Appends an empty, non-key MotionJpeg frame at endTime; Write passes the last
            /// sequence's EndTime, so the key file spans the whole video.
            /// </summary>
            public void AddDummyFrame(DateTime endTime)
            {
                using (var g64FrameInfo = new G64FrameInfo(new RtpFrame(m_bufferPool)))
                {
                    g64FrameInfo.CompressionType = VideoCompressionType.MotionJpeg;
                    g64FrameInfo.FrameTime = endTime;
                    g64FrameInfo.KeyFrame = false;
                    g64FrameInfo.IsEmpty = true;

                    m_encryptionKeysWriter.AddFrame(g64FrameInfo);
                }
            }

            /// <summary>
            /// Collects the packets raised through DataPacketReady while Packetize runs; the list
            /// is returned once Packetize has returned.
            /// </summary>
            private IEnumerable<RtpPacket> PacketizeMetadata(MetadataFrame frame, ushort sequenceIndex)
            {
                var packetQueue = new List<RtpPacket>();

                var packetizer = new MetadataFramePacketizer(m_bufferPool, "EncryptedArchiveWriter_PacketizeMetadata", sequenceIndex);
                packetizer.DataPacketReady += (sender, args) =>
                {
                    packetQueue.Add(args.RtpPacket);
                };
                packetizer.Packetize(frame);

                return packetQueue;
            }
        }

        /// <summary>
        /// Creates both the video file and every key file.
        /// </summary>
        private readonly Func<string, G64FileInfo, IG64FileWriter> m_fileWriterFactory;
        private readonly List<string> m_drives;
        private readonly Guid m_videoEncoderId;
        private readonly Guid m_originId;

        private readonly string m_cameraName;
        private readonly int m_frameRate;
        private readonly int m_bitRate;
        /// <summary>
        /// Parsed from the constructor's strings in order; index i matches key path i in
        /// GetKeyPaths and key file i in GetPersistedArchive.
        /// </summary>
        private readonly List<X509Certificate2> m_encryptionCertificates;
        /// <summary>
        /// Seconds between key rotations; compared with the gap between frame times in Write.
        /// </summary>
        private readonly uint m_encryptionKeyChangeFrequency;
        private IInstanceLogger m_logger;

        /// <summary>
        /// Created on first use, which only happens on the encryption error path in Write.
        /// </summary>
        private IInstanceLogger Logger
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = GlobalLogManager.CreateInstanceLogger(this);
                }

                return m_logger;
            }
        }

        public EncryptedArchiveWriter(
            Func<string, G64FileInfo, IG64FileWriter> fileWriterFactory,
            List<string> drives,
            Guid videoEncoderId,
            Guid originId,
            string cameraName,
            int frameRate,
            int bitRate, 
            List<string> encryptionKeys,
            uint encryptionKeyChangeFrequency)
        {
            // Only cameraName is checked; a null encryptionKeys list makes the Select below throw.
            Lantedor.Guard.ArgumentNotNullOrEmptyString(cameraName, nameof(cameraName));

            m_fileWriterFactory = fileWriterFactory;
            m_drives = drives;
            m_videoEncoderId = videoEncoderId;
            m_originId = originId;
            m_cameraName = cameraName;
            m_frameRate = frameRate;
            m_bitRate = bitRate;
            m_encryptionKeyChangeFrequency = encryptionKeyChangeFrequency;

            // If any string fails to load in CertificateManager.LoadFromString, the constructor
            // fails.
            m_encryptionCertificates = encryptionKeys.Select(CertificateManager.LoadFromString).ToList();
        }

        /// <summary>
        /// Describes the archive Write produces, pairing each certificate's GUID with the key path
        /// at the same index.
        /// </summary>
        public EncryptedArchive GetPersistedArchive(ArchiveBlock block)
        {
            var keyPaths = GetKeyPaths(block);

            var keyFiles = m_encryptionCertificates.Select((certificate, index) => new EncryptedArchive.KeyFile(keyPaths[index], certificate.GetCertificateGuid())).ToList();

            return new EncryptedArchive(GetPath(block), block.Sequences, keyFiles);
        }

        public void Write(ArchiveBlock block)
        {
            // GetPath and GetKeyPaths call First(), so an empty block throws before any file is
            // created.
            var path = GetPath(block);
            // The header names the local time zone, the one GetPath dates the file in.
            ulong timezoneIndex;
            OmnicastTimezoneHashGenerator.TryGenerateOmnicastTimezoneHash(TimeZoneInfo.Local.Id, out timezoneIndex);

            var fileInfo = new G64FileInfo
            {
                EncoderGuid = m_videoEncoderId,
                EncoderName = m_cameraName,
                CollectionGuid = m_videoEncoderId,
                CollectionName = m_cameraName,
                UsageGuid = StreamingType.Archiving,
                OriginGuid = m_originId,
                MediaTypeGuid = StreamingType.Video,
                Encrypted = true,
                OcTimeZoneInfo = new OCTimeZoneInfo { DaylightDate = new ushort[4], StandardDate = new ushort[4], TimezoneIndex = timezoneIndex }
            };

            // The pool, JPEG builder and encrypter are disposed when Write ends; the key writers
            // and video packets use this pool, so all writing happens inside these blocks.
            using (var bufferPool = new MemoryBufferPool("Archive Generator Buffer Pool"))
            using (var frameBuilder = new JpegGenerator(bufferPool, new RtpTimeComputer()))
            using (var streamEncrypter = new SRTPEncrypter())
            {
                // Encrypter initialization
                streamEncrypter.SetEncrypting(true);
                // The encrypter is set to encrypt and reset before the first key is loaded.
                streamEncrypter.Reset();

                var paths = GetKeyPaths(block);

                var keyWriters = m_encryptionCertificates.Select((certificate, index) => new KeyWriter(m_fileWriterFactory, bufferPool, frameBuilder, certificate, paths[index], m_videoEncoderId, m_cameraName, m_originId)).ToList();

                // The first key gets index 1, and DateTime.MinValue makes the first rendered frame
                // trigger key generation.
                ushort lastKeyIndex = 0;
                var lastKeyUpdate = DateTime.MinValue;

                // Created once; GetExtensionPacket then supplies the packet placed at the front of
                // every video frame.
                streamEncrypter.CreateExtensionPacket(bufferPool);

                // Video sequence numbers continue across all sequences in the block.
                ushort videoSequenceIndex = 0;

                using (var fileWriter = m_fileWriterFactory(path, fileInfo))
                {
                    foreach (var sequence in block.Sequences)
                    {
                        // The frame interval gives floor(span seconds) × frameRate frames, at
                        // least frameRate: for 10 s at 30 fps it is 10000/10/30 ≈ 33.3 ms (300
                        // frames); for 2.5 s it is 2500/2/30 ≈ 41.7 ms (60 frames); for 0.5 s it
                        // is 500/1/30 ≈ 16.7 ms (30 frames).
                        var analogClockGenerator = new AnalogClockScenario(m_bitRate, m_frameRate, sequence.SpanBetweenBoundaries);
                        // To be sure to hit the edge frames, increase the precision by amplifying the target duration before dividing by the real number of frames.
                        var intervalBetweenFrame = TimeSpan.FromMilliseconds(sequence.SpanBetweenBoundaries.TotalMilliseconds / Math.Max(1.0, Math.Floor(sequence.SpanBetweenBoundaries.TotalSeconds)) / m_frameRate).Ticks;
                        var frameTime = sequence.StartTime;

                        // Stops before EndTime; when TryGetNextFrame yields no bitmap, nothing is
                        // written but time still advances.
                        while (frameTime < sequence.EndTime)
                        {
                            if (analogClockGenerator.TryGetNextFrame(frameTime, out var bitMap))
                            {
                                // Check for encryption key update
                                var timeSinceLastKeyChange = frameTime - lastKeyUpdate;
                                // Rotation needs strictly more than the frequency, and
                                // lastKeyUpdate is not reset between sequences, so a key can span
                                // sequence boundaries.
                                if (timeSinceLastKeyChange.TotalSeconds > m_encryptionKeyChangeFrequency)
                                {
                                    lastKeyIndex++;
                                    var key = EncryptionKeyManager.GenerateKey(256, EncryptionKeyManager.EncryptionKeyManagerProviders.CspForSmartCard);
                                    // The encrypter gets only the first 30 bytes of the generated
                                    // key, under the new key index.
                                    streamEncrypter.SetKeys(key.Take(30).ToArray(), lastKeyIndex, 65536);
                                    // The ROC is read after SetKeys and stored with the key in
                                    // every key file.
                                    var currentRoc = streamEncrypter.GetRoc();
                                    foreach (var keyWriter in keyWriters)
                                    {
                                        keyWriter.WriteKey(lastKeyIndex, currentRoc, key, frameTime);
                                    }
                                    lastKeyUpdate = frameTime;
                                }

                                // Video write
                                var videoPackets = frameBuilder.GetJpegFrameFromBitmap(frameTime, bitMap, videoSequenceIndex);
                                // Only the first packet of each frame is encrypted with
                                // shouldCountSsrc set to true.
                                var shouldCountSsrc = true;
                                foreach (var videoPacket in videoPackets)
                                {
                                    // Every video packet gets the same fixed SSRC.
                                    videoPacket.Ssrc = 0x00010000;
                                    var result = streamEncrypter.Encrypt(videoPacket, shouldCountSsrc);
                                    shouldCountSsrc = false;
                                    // Any result other than Ok is logged and thrown, ending Write;
                                    // the using blocks then dispose the writers and encrypter.
                                    if (result != SrtpResultCode.Ok)
                                    {
                                        var error = "The encryption operation returned the following STRP status code : " + result;

                                        Logger.TraceError(error);
                                        throw new InvalidOperationException(error);
                                    }
                                }

                                // Counted before the extension packet is added, so the extension
                                // packet takes no video sequence number; it is inserted after
                                // encryption, at position 0.
                                videoSequenceIndex += (ushort)videoPackets.Count;

                                // Add encryption key info packet
                                videoPackets.AddPacket(streamEncrypter.GetExtensionPacket(), 0);

                                using (var g64FrameInfo = new G64FrameInfo(videoPackets))
                                {
                                    g64FrameInfo.CompressionType = VideoCompressionType.MotionJpeg;
                                    g64FrameInfo.FrameTime = frameTime;
                                    g64FrameInfo.KeyFrame = true;
                                    fileWriter.AddFrame(g64FrameInfo);
                                }
                            }

                            // ToUniversalTime turns a Local or Unspecified start time into UTC, so
                            // every later frame time is UTC.
                            frameTime = frameTime.AddTicks(intervalBetweenFrame).ToUniversalTime();
                        }
                    }

                    // Add final empty key metadata frame for each key.
                    foreach (var keyWriter in keyWriters)
                    {
                        // Each key file ends at the last sequence's EndTime and is closed before
                        // the video file.
                        keyWriter.AddDummyFrame(block.Sequences.Last().EndTime);
                        keyWriter.Close();
                    }

                    fileWriter.Close();
                }
            }
        }

        /// <summary>
        /// Puts all key files in the directory of the EncryptionKey archive path for the first
        /// start time; the index in each filename keeps one certificate's file apart from
        /// another's.
        /// </summary>
        private List<string> GetKeyPaths(ArchiveBlock block)
        {
            var first = block.Sequences.First();
            var startTime = first.StartTime;
            var directory = Path.GetDirectoryName(ArchivePathUtilities.BuildArchiveFullPath(m_drives, m_cameraName, m_cameraName, StreamingType.EncryptionKey, startTime, TimeZoneInfo.Local));

            return m_encryptionCertificates.Select((certificate, index) => Path.Combine(directory, ArchivePathUtilities.BuildArchiveFilename(m_cameraName, StreamingType.EncryptionKey, TimeZoneInfo.ConvertTime(startTime, TimeZoneInfo.Local), false, int.MaxValue, false, index))).ToList();
        }

        /// <summary>
        /// Video path from the first sequence's start time in local time; Write and
        /// GetPersistedArchive both use it.
        /// </summary>
        private string GetPath(ArchiveBlock block)
        {
            var first = block.Sequences.First();
            var startTime = first.StartTime;
            return ArchivePathUtilities.BuildArchiveFullPath(m_drives, m_cameraName, m_cameraName, StreamingType.Video, startTime, TimeZoneInfo.Local);
        }
    }
}
