/*
 * Imports one media file into archive files by reading its frames and feeding them to one video
 * importer and, optionally, one audio importer. Calls must follow an order: FileFullPath is set,
 * then GetImportingFileInfo opens the file and computes the video and audio date ranges kept in
 * fields. Next, SetMediaFileInfo stores archive metadata for each stream, and StartImport builds
 * the importers and drives the read loop. During the loop the reader raises frame events: video
 * frames pass through OnVideoFrameReceived, audio frames go straight to the audio importer, and
 * importer errors come back through OnVideoError or OnAudioError. AbortImport only sets a flag
 * that the loop checks between frames.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Lantedor.Diagnostics;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Events;
using Lantedor.Media.Readers;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Common;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.ServiceModel;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Video.IO;
using Lantedor.Video.IO.Helpers;
using IO = System.IO;
using Lantedor.VideoSurveillance.Common.Enumerations;
using StreamingType = Lantedor.Sentinel.Common.Config.Enumerations.StreamingType;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter.MediaImporterService
{
    class FileImporterService : LantedorService, IFileImporterService
    {
        public string FileFullPath { get; set; }
        public string ServiceName { get; set; }
        public bool Subscribed { get; set; }

        public event EventHandler<TransferProgressEventArgs> TransferProgressEvent;


        /// <summary>
        /// Shared by the video and audio importers and disposed with the service.
        /// </summary>
        private readonly MemoryBufferPool m_bufferPool = new MemoryBufferPool("VideoFileImporter");
        private readonly VideoFileReader m_videoFileReader;
        private DateTime m_audioEndDate = DateTime.MinValue;

        private G64FileInfo m_audioG64FileInfo;

        private MediaImporter m_audioImporter;
        private DateTime m_audioStartDate = DateTime.MinValue;
        /// <summary>
        /// Set by OnAudioError. Once set, StartImport does not end the audio import and reports
        /// audio as not imported.
        /// </summary>
        private bool m_errorOnAudio = false;
        /// <summary>
        /// Set by GetImportingFileInfo when audio reaches more than one second outside the video.
        /// Returned as AudioTruncated.
        /// </summary>
        private bool m_audioDatesMismatched = false;
        private DateTime m_videoEndDate = DateTime.MinValue;

        private G64FileInfo m_videoG64FileInfo;


        private MediaImporter m_videoImporter;
        private DateTime m_videoStartDate = DateTime.MinValue;


        public FileImporterService()
        {
            m_videoFileReader = new VideoFileReader();
        }


        protected override void OnDispose()
        {
            if ( m_bufferPool != null )
                m_bufferPool.Dispose();

            if ( m_videoImporter != null )
                m_videoImporter.Dispose();

            if ( m_audioImporter != null )
                m_audioImporter.Dispose();

            if ( m_videoFileReader != null )
                m_videoFileReader.Dispose();
        }


        /// <summary>
        /// Turns a video importer error into an exception raised from within the importer's error
        /// event, so a video failure is not absorbed the way an audio failure is.
        /// </summary>
        private void OnVideoError( object sender, string s )
        {
            throw new Exception( s );
        }


        /// <summary>
        /// Marks audio as failed and detaches the audio importer from the reader's audio frames, so
        /// the video import carries on without audio.
        /// </summary>
        private void OnAudioError( object sender, string s )
        {
            m_errorOnAudio = true;
            m_videoFileReader.AudioFrameReceived -= m_audioImporter.OnRawFrameReceived;
            ServiceLogger.TraceWarning( "Error while processing audio of import file {0}. The original file will be moved to FailedAudioImports.", FileFullPath );
        }


        public void AbortImport()
        {
            m_continueImport = false;
        }

        /// <summary>
        /// Cleared by AbortImport. StartImport checks it after each successful frame read.
        /// </summary>
        private bool m_continueImport = true;


        /// <summary>
        /// Opens FileFullPath and derives start and end dates from the reader's creation times and
        /// durations. The dates are valid only when both video dates are set and differ. Audio that
        /// overlaps the video keeps its dates but is flagged when it starts or ends more than one
        /// second outside the video. Audio that does not overlap is moved to start with the video.
        /// This must run before StartImport, which uses these dates.
        /// </summary>
        public ImportFileInfo GetImportingFileInfo( bool useUnitTimezone, string timeZoneId )
        {
            var fileOpened = m_videoFileReader.OpenFile( FileFullPath );
            m_videoStartDate = m_videoFileReader.GetVideoUTCCreationTime();
            m_videoEndDate = m_videoStartDate + m_videoFileReader.GetVideoDuration();

            m_audioStartDate = m_videoFileReader.GetAudioUTCCreationTime();
            m_audioEndDate = m_audioStartDate + m_videoFileReader.GetAudioDuration();

            bool isValidDates = m_videoStartDate != DateTime.MinValue &&
                                m_videoEndDate != DateTime.MinValue &&
                                m_videoStartDate != m_videoEndDate;

            // Example: video 10:00:00–10:10:00 and audio 09:59:58–10:09:00 fail this check. They
            // overlap and the audio starts 2 s early, so the mismatch flag is set.
            bool isAudioDatesOk = m_videoStartDate <= m_audioStartDate && m_audioEndDate <= m_videoEndDate;

            if ( isValidDates && !isAudioDatesOk )
            {
                ServiceLogger.TraceWarning( "Audio exists where there is no video : audio [{0},{1}], video [{2},{3}]", m_audioStartDate.ToString( "O" ), m_audioEndDate.ToString( "O" ), m_videoStartDate.ToString( "O" ), m_videoEndDate.ToString( "O" ) );

                if ( m_videoStartDate < m_audioEndDate && m_videoEndDate > m_audioStartDate )
                {
                    var startNonMatched = ( m_videoStartDate > m_audioStartDate ) && ( ( m_videoStartDate - m_audioStartDate ).TotalSeconds > 1 );
                    var endNonMatched = ( m_audioEndDate > m_videoEndDate ) && ( ( m_audioEndDate - m_videoEndDate ).TotalSeconds > 1 );
                    m_audioDatesMismatched = startNonMatched || endNonMatched;
                }
                else
                {
                    // The audio shares no time with the video, so it is realigned to the video
                    // start and keeps its own duration. A 12-minute audio track on a 10-minute
                    // video would still be flagged, being more than one second longer.
                    ServiceLogger.TraceWarning( "Audio dates will be set to video dates" );
                    m_audioStartDate = m_videoStartDate;
                    m_audioEndDate = m_audioStartDate + m_videoFileReader.GetAudioDuration();

                    if ( ( m_audioEndDate - m_audioStartDate ).TotalSeconds - ( m_videoEndDate - m_videoStartDate ).TotalSeconds > 1 )
                    {
                        m_audioDatesMismatched = true;
                    }
                }
            }

            // Shifts all four dates by the negated UTC offset of the given zone, taken at the
            // video start. For a zone at UTC−5 every date moves five hours later. An unknown
            // timeZoneId makes FindSystemTimeZoneById throw.
            if ( useUnitTimezone )
            {
                var utcOffset = -TimeZoneInfo.FindSystemTimeZoneById( timeZoneId ).GetUtcOffset( m_videoStartDate );
                m_videoStartDate = m_videoStartDate.Add( utcOffset );
                m_videoEndDate = m_videoEndDate.Add( utcOffset );
                m_audioStartDate = m_audioStartDate.Add( utcOffset );
                m_audioEndDate = m_audioEndDate.Add( utcOffset );
            }

            return new ImportFileInfo
                {
                    IsFileOpened = fileOpened,
                    IsVideoStreamPresent = m_videoFileReader.IsVideoStreamPresent(),
                    IsAudioSupported = m_videoFileReader.IsAudioStreamPresent() && m_videoFileReader.GetAudioMediaType() != Guid.Empty,
                    IsAudioStreamPresent = m_videoFileReader.IsAudioStreamPresent(),
                    VideoStartDate = m_videoStartDate,
                    VideoEndDate = m_videoEndDate,
                    AudioStartDate = m_audioStartDate,
                    AudioEndDate = m_audioEndDate,
                    ValidDatesAndDurations = isValidDates
                };
        }


        /// <summary>
        /// Builds archive file metadata for one stream and stores it in the audio or video slot
        /// chosen by MediaTypeGuid. Any other media type is only logged. StartImport relies on the
        /// video slot and imports audio only when the audio slot has been filled.
        /// </summary>
        public void SetMediaFileInfo( MediaImportInfo mediaInfo )
        {
            ulong timeZoneIndex;
            OmnicastTimezoneHashGenerator.TryGenerateOmnicastTimezoneHash( mediaInfo.TimezoneId, out timeZoneIndex );

            // Only the zone index is carried. The daylight and standard transition dates are left
            // as zeroed four-element arrays.
            var omnicastTimeZoneInfo = new OCTimeZoneInfo
                {
                    DaylightDate = new ushort[4],
                    StandardDate = new ushort[4],
                    TimezoneIndex = timeZoneIndex
                };

            var g64FileInfo = new G64FileInfo
                {
                    CollectionGuid = mediaInfo.CollectionGuid,
                    CollectionName = mediaInfo.CollectionName,
                    MediaTypeGuid = mediaInfo.MediaTypeGuid,
                    EncoderGuid = mediaInfo.EncodeGuid,
                    EncoderName = mediaInfo.EncoderName,
                    OcTimeZoneInfo = omnicastTimeZoneInfo,
                    OriginGuid = mediaInfo.OriginGuid,
                    UsageGuid = mediaInfo.UsageGuid
                };

            if ( mediaInfo.MediaTypeGuid == StreamingType.AudioIn )
            {
                m_audioG64FileInfo = g64FileInfo;
            }
            else if ( mediaInfo.MediaTypeGuid == StreamingType.Video )
            {
                m_videoG64FileInfo = g64FileInfo;
            }
            else
            {
                ServiceLogger.TraceError( "Error SetMediaFileInfo Type not supported" );
            }
        }


        /// <summary>
        /// Runs the whole import synchronously and returns sizes, end dates and per-stream success.
        /// The video importer is created and started first and the audio importer after it, both
        /// sharing the buffer pool. The loop then reads frames until the reader reports none left,
        /// publishing progress at most every three seconds and once more at the end. Audio is
        /// imported only when removeAudio is false, audio metadata was set and an audio path is
        /// given.
        /// </summary>
        public ImportationResults StartImport( string dstVideoFilePath, string dstAudioFilePath, bool removeAudio )
        {
            uint importedByteCount = 0;
            var reportProgressTime = DateTime.UtcNow.AddSeconds( 3 );

            // Estimated duration handed to the importer: the video span plus a 30-minute margin,
            // so a 10-minute file gives 40 minutes.
            var ESTIMATED_DURATION = m_videoEndDate - m_videoStartDate + TimeSpan.FromMinutes( 30 );

            m_videoImporter = new MediaImporter(m_bufferPool, dstVideoFilePath, m_videoG64FileInfo,
                m_videoFileReader.GetVideoMediaType(), ESTIMATED_DURATION, string.Empty);


            // ReSharper disable once InconsistentNaming
            if (m_videoFileReader.GetVideoMediaType() == StreamingType.Mjpeg)
            {
                // For MJPEG the importer is given the source frame size and pixel format before
                // the import starts.
                var width = m_videoFileReader.GetVideoWidth();
                var height = m_videoFileReader.GetVideoHeight();
                var pixelFormat = m_videoFileReader.GetVideoPixelFormat();
                m_videoImporter.SetOutputParams(width, height, pixelFormat);
            }

            var videoRotationAngle = m_videoFileReader.GetVideoRotationAngle();
            // Rotation is set only for a positive angle.
            if ( videoRotationAngle > 0 )
            {
                m_videoImporter.SetVideoRotation( new VideoRotation( videoRotationAngle ) );
            }

            m_videoImporter.ImportationErrorReceived += OnVideoError;
            m_videoFileReader.VideoFrameReceived += OnVideoFrameReceived;

            m_videoImporter.StartImport( m_videoStartDate, m_videoFileReader.GetVideoRtpClock(), false );

            if ( !removeAudio && m_audioG64FileInfo != null && !String.IsNullOrEmpty(dstAudioFilePath))
            {
                var audioESTIMATED_DURATION = m_audioEndDate - m_audioStartDate + TimeSpan.FromMinutes( 30 );

                string audioSdpString = GetAudioSDP();

                m_audioImporter = new MediaImporter(m_bufferPool, dstAudioFilePath, m_audioG64FileInfo,
                    m_videoFileReader.GetAudioMediaType(), audioESTIMATED_DURATION, audioSdpString );


                m_audioImporter.ImportationErrorReceived += OnAudioError;
                m_videoFileReader.AudioFrameReceived += m_audioImporter.OnRawFrameReceived;

                // The audio importer gets the audio start date and clock, which can differ from
                // the video ones after the date checks in GetImportingFileInfo.
                m_audioImporter.StartImport( m_audioStartDate, m_videoFileReader.GetAudioRtpClock(), true );
            }

            // Each successful read can raise the frame events wired above. The loop ends when the
            // reader returns false.
            while ( m_videoFileReader.ReadNextFrame() )
            {
                // An abort returns at once with nothing reported as imported. The importers are
                // not ended or detached on this path.
                if (!m_continueImport)
                    return new ImportationResults {AudioImported = false, VideoImported = false, VideoFileSize = 0, AudioFileSize = 0};

                // Cumulative bytes from both importers, used only for the progress events.
                importedByteCount = ( m_videoImporter.BytesCopied + ( m_audioImporter != null ? m_audioImporter.BytesCopied : 0 ) );
                if ( DateTime.UtcNow > reportProgressTime )
                {
                    reportProgressTime = DateTime.UtcNow.AddSeconds( 3 );
                    // Nothing is raised if nothing is subscribed to
                    // TransferProgressEvent.
                    TransferProgressEvent?.Invoke( this, new TransferProgressEventArgs( importedByteCount ) );
                }
            }
            TransferProgressEvent?.Invoke( this, new TransferProgressEventArgs( importedByteCount ) );

            // The video import ends before the audio one. The returned date becomes
            // RealVideoEndDate.
            var endDate = m_videoImporter.EndImport();

            m_videoFileReader.VideoFrameReceived -= OnVideoFrameReceived;
            m_videoImporter.ImportationErrorReceived -= OnVideoError;

            long importedAudioSize = 0;
            long importedVideoSize = 0;

            var audioEndDate = DateTime.MinValue;

            if ( m_audioImporter != null )
            {
                // After an audio error the importer was already detached by OnAudioError and is
                // not ended, so audioEndDate stays DateTime.MinValue.
                if ( !removeAudio && !m_errorOnAudio)
                {
                    audioEndDate = m_audioImporter.EndImport();
                    m_videoFileReader.AudioFrameReceived -= m_audioImporter.OnRawFrameReceived;
                }
                m_audioImporter.ImportationErrorReceived -= OnAudioError;

                try
                {
                    // Uses the size on disk. If reading it throws, for instance because the file
                    // does not exist, the importer's byte count is used instead.
                    importedAudioSize = new FileInfo(dstAudioFilePath).Length;
                }
                catch
                {
                    importedAudioSize = m_audioImporter.BytesCopied;
                }
            }

            try
            {
                importedVideoSize = new FileInfo(dstVideoFilePath).Length;
            }
            catch
            {
                importedVideoSize = m_videoImporter.BytesCopied;
            }

            // Video counts as imported only if the importer copied at least one byte. Zero is
            // logged as an unsupported format.
            var importSucceded = m_videoImporter.BytesCopied != 0;

            if ( !importSucceded )
            {
                ServiceLogger.TraceError( "Failed import video, unsupported {0} format", GetEncodingType( m_videoFileReader.GetVideoMediaType() ).ToString() );
            }


            return new ImportationResults
                {
                    RealAudioStartDate = m_audioStartDate,
                    RealVideoStartDate = m_videoStartDate,
                    RealAudioEndDate = audioEndDate,
                    RealVideoEndDate = endDate,
                    AudioFileSize = importedAudioSize,
                    VideoFileSize = importedVideoSize,
                    AudioImported = (m_audioImporter != null && !removeAudio && !m_errorOnAudio),
                    VideoImported = importSucceded,
                    AudioTruncated = m_audioDatesMismatched
                };
        }


        /// <summary>
        /// Returns SDP text for the audio importer only when the audio is MS ADPCM and the source
        /// SDP has no audio rtpmap; in every other case it returns an empty string. The added
        /// rtpmap uses the payload format of the first audio media description, the name
        /// "ADPCM-MS", the audio RTP clock and, for more than one channel, the channel count.
        /// </summary>
        private string GetAudioSDP()
        {
            var audioSdpString = string.Empty;

            if ( m_videoFileReader.GetAudioMediaType() == StreamingType.ADPCM_MS )
            {
                var sdp = SessionDescriptor.Parse( m_videoFileReader.GetAudioSDP() );
                var mediaRtpmap = sdp.GetRtpmap( MediaType.Audio, false ) as Rtpmap;
                if ( mediaRtpmap == null )
                {
                    var audioMediaDescriptor = sdp.Media.FirstOrDefault( descriptor => descriptor.Media == MediaType.Audio );
                    // Single throws unless the audio description lists exactly one payload format.
                    var format = audioMediaDescriptor.PayloadFormats.Single();
                    var channelCount = m_videoFileReader.GetAudioChannelCount();
                    var audioClockRate = m_videoFileReader.GetAudioRtpClock();
                    mediaRtpmap = new Rtpmap( format, "ADPCM-MS", (uint) audioClockRate, ( channelCount > 1 ? channelCount.ToString( CultureInfo.InvariantCulture ) : string.Empty ) );
                    audioMediaDescriptor.Attributes.Add( "rtpmap", mediaRtpmap.Value() );

                    audioSdpString = sdp.ToString();
                }
            }
            return audioSdpString;
        }


        /// <summary>
        /// Forwards each video frame to the video importer. When audio is being imported, the audio
        /// importer is also prompted to process its frames once per video frame read.
        /// </summary>
        private void OnVideoFrameReceived( object sender, MediaFrameReceivedEventArgs eventArgs )
        {
            m_videoImporter.OnRawFrameReceived( sender, eventArgs );

            if ( m_audioImporter != null )
                m_audioImporter.SignalProcessFrames();
        }


        /// <summary>
        /// Maps a streaming type to the encoding name used in the failure log. Anything other than
        /// H264, MPEG-4 or MJPEG becomes Unknown.
        /// </summary>
        private static EncodingType GetEncodingType( Guid mediaType )
        {
            if ( mediaType == StreamingType.H264 ) return EncodingType.H264;
            if ( mediaType == StreamingType.Mpeg4 ) return EncodingType.MPEG4Video;
            if ( mediaType == StreamingType.Mjpeg ) return EncodingType.JPEG;

            return EncodingType.Unknown;
        }
    }
}
