/*
 * Turns raw media frames into a G64 archive file by pushing them through an RTP packetizer and
 * then an RTP frame builder, which reassembles the packets into frames for the file writer. Data
 * flows from OnRawFrameReceived to the packetizer, whose RtpPacketReceived event feeds
 * OnRTPPacketReceived, which adds each packet to the frame builder. The builder's RtpFrameReceived
 * event then calls OnRTPFrameReceived, which either writes the frame or queues it. SetOutputParams
 * and SetVideoRotation must come before StartImport, since StartImport reads those fields. Feeding
 * frames comes next, then optional SignalProcessFrames calls, EndImport and Dispose. The public
 * import methods catch their exceptions and report them through ImportationErrorReceived instead
 * of throwing.
 */
using System;
using System.Collections.Generic;
using Lantedor;
using Lantedor.Media.Events;
using Lantedor.Media.Packetizers;
using Lantedor.Memory;
using Lantedor.Net.Streaming.Rtp;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.Video.IO;
using Lantedor.VideoSurveillance.Common.Enumerations;

namespace Lantedor.Archiver.ArchiveTransfer.ArchiveImporter
{
    /// <summary>
    /// Archive Importer MediaImporter is responsible for importing a G64 file
    /// </summary>
    internal class MediaImporter
        : IDisposable
    {
        #region Constructors

        /// <summary>
        /// MediaImporter constructor
        /// </summary>
        /// <param name="bufferPool">bufferPool</param>
        /// <param name="filePath">filePath</param>
        /// <param name="g64FileInfo">g64FileInfo object</param>
        /// <param name="mediaType">Media Type</param>
        /// <param name="maximumFileLength">Maximum file length</param>
        /// <param name="sdp">SDP string</param>
        public MediaImporter(IBufferPool bufferPool, string filePath, G64FileInfo g64FileInfo, Guid mediaType, TimeSpan maximumFileLength, string sdp = "")
        {
            m_disposed = false;
            m_bufferPool = bufferPool;
            m_mediaType = mediaType;
            // The packetizer is picked once from the media type, and StartImport later opens it
            // with that same type.
            m_rtpPacketizer = GetPacketizer(mediaType);

            m_rtpFrameBuilder = new RtpFrameBuilder(m_bufferPool, true);
            //Creates the output file
            m_archiveFileWriter = ArchiveFile.CreateG64File(filePath,
                    g64FileInfo,
                    WriteMode.G64SingleFile,
                    maximumFileLength
                    );
            // These two subscriptions form the chain in which packetizer output goes into the
            // builder and built frames go to the file writer. Dispose removes both before
            // disposing the objects.
            m_rtpPacketizer.RtpPacketReceived += OnRTPPacketReceived;
            m_rtpFrameBuilder.RtpFrameReceived += OnRTPFrameReceived;
            // Stays Unknow until StartImport derives the real type, so any frame built before
            // StartImport would be tagged Unknow.
            m_compressionType = (int)VideoCompressionType.Unknow;
            BytesCopied = 0;
            m_sdp = sdp;
        }

        /// <summary>
        /// Carries a fixed message for each failing step; since the public methods swallow
        /// exceptions, subscribing is the only way a caller learns an import step failed.
        /// </summary>
        public event EventHandler<string> ImportationErrorReceived;

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the number of bytes copied to file
        /// </summary>
        public uint BytesCopied { get; private set; }
        /// <summary>
        /// If SetOutputParams is never called, OnRTPOutput is opened with this -1 pixel format, and
        /// width and height stay 0.
        /// </summary>
        private int m_pix_fmt = -1;

        #endregion Properties

        #region Methods

        /// <summary>
        /// Disposes this instance
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method for the destructor
        /// </summary>
        /// <param name="disposing">disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops.
            if (!m_disposed)
            {
                // Other objects are released only on the explicit Dispose path; the finalizer
                // passes false and only sets the flag.
                if (disposing)
                {
                    // Unsubscribing before disposing stops further callbacks into this instance
                    // while it is being torn down.
                    m_rtpPacketizer.RtpPacketReceived -= OnRTPPacketReceived;
                    m_rtpPacketizer.Dispose();

                    m_rtpFrameBuilder.RtpFrameReceived -= OnRTPFrameReceived;
                    m_rtpFrameBuilder.Dispose();

                    m_archiveFileWriter.Dispose();
                    if (m_bufferPool != null)
                    {
                        // The pool comes from the caller but is disposed here, so the caller must
                        // not use it after disposing this importer.
                        m_bufferPool.Dispose();
                    }

                    // Clear the saved frames
                    if (m_frameQueue != null)
                    {
                        // Frames still queued in signal mode are disposed without being written,
                        // to release their buffers.
                        while (m_frameQueue.Count > 0)
                        {
                            m_frameQueue.Dequeue().Dispose();
                        }
                    }
                }
                m_disposed = true;
            }
        }

        /// <summary>
        /// Destructor
        /// </summary>
        ~MediaImporter()
        {
            Dispose(false);
        }

        /// <summary>
        /// Call back NewFrameReceiverHandler
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">An RAW frame</param>
        public void OnRawFrameReceived(object sender, MediaFrameReceivedEventArgs e)
        {
            try
            {
                // In signal mode, raw frames that arrive before the first SignalProcessFrames call
                // are dropped, not queued.
                if (m_processFramesOnSignal && !m_firstSignalReceived)
                {
                    return;
                }
                // A false return is turned into an exception so it is reported through the same
                // catch path as real exceptions.
                if (!m_rtpPacketizer.WriteRawFrame(e.FrameData,
                    e.FrameTime,
                    e.FrameDecodeTime))
                {
                    throw new Exception();
                }
            }
            catch (Exception)
            {
                if (ImportationErrorReceived != null)
                {
                    ImportationErrorReceived(this, "MediaImporter: Error while writing raw frame to RtpPacketizer");
                }
            }
        }

        private void OnRTPFrameReceived(object sender, RtpFrameReceivedEventArgs e)
        {
            // The frame time comes from the first packet's buffer; for an empty frame it keeps
            // whatever the G64FrameInfo constructor set.
            G64FrameInfo frameInfo = new G64FrameInfo(e.Frame);
            frameInfo.KeyFrame = e.IsKeyFrame;
            if (e.Frame.Count > 0)
            {
                frameInfo.FrameTime = e.Frame[0].Buffer.FrameTime;
            }

            // The stored int is cast back to the enum. It was set by GetCompressionType in
            // StartImport.
            frameInfo.CompressionType = (VideoCompressionType)m_compressionType;

            // The adjustment happens before writing or queuing, so queued frames are already
            // adjusted when SignalProcessFrames writes them.
            frameInfo.AdjustFrameTimeToSqlTime();

            // In signal mode the queue owns the frame until SignalProcessFrames writes and
            // disposes it, or until EndImport or Dispose discards it.
            if (m_processFramesOnSignal)
            {
                m_frameQueue.Enqueue(frameInfo);
            }
            else
            {
                // Adds the count returned by AddFrame; the last frame time is updated only for
                // frames that were actually written, never for queued ones.
                BytesCopied += m_archiveFileWriter.AddFrame(frameInfo);
                m_lastRtpFrameTime = frameInfo.FrameTime;
                frameInfo.Dispose();
            }
        }

        private void OnRTPPacketReceived(object sender, RtpPacketReceivedEventArgs e)
        {
            try
            {
                // A failing packet is reported and skipped, and the import continues with the next
                // packet.
                m_rtpFrameBuilder.Add(e.RtpPacket);
            }
            catch (Exception)
            {
                if (ImportationErrorReceived != null)
                {
                    ImportationErrorReceived(this, "MediaImporter: Error processing RTP packet.");
                }
            }
        }

        /// <summary>
        /// Marks the signal as received and writes the saved frames to file
        /// </summary>
        public void SignalProcessFrames()
        {
            // This is a no-op unless StartImport was given processFramesOnSignal true; otherwise
            // the queue is null.
            if (m_processFramesOnSignal)
            {
                // Setting the flag lets OnRawFrameReceived start passing frames on. Frames built
                // after this point are still queued and are written only on a later call.
                m_firstSignalReceived = true;
                // Frames are written in the order they were queued.
                while (m_frameQueue.Count > 0)
                {
                    G64FrameInfo frameInfo = m_frameQueue.Dequeue();
                    BytesCopied += m_archiveFileWriter.AddFrame(frameInfo);
                    m_lastRtpFrameTime = frameInfo.FrameTime;
                    frameInfo.Dispose();
                }
            }
        }

        /// <summary>
        /// Ends the import and flushes the RTP Stream Reader
        /// </summary>
        /// <returns>Frame Time of the Last frame</returns>
        public DateTime EndImport()
        {
            try
            {
                // Ending the packetizer output comes first, then the builder flush, so data still
                // held upstream reaches the writer before the file is closed.
                m_rtpPacketizer.EndWriteOutput();
                m_rtpFrameBuilder.Flush();
                m_archiveFileWriter.Close();

                // Clear the saved frames
                if (m_frameQueue != null)
                {
                    // Frames still queued here, including any produced by the flush in signal
                    // mode, are disposed unwritten.
                    while (m_frameQueue.Count > 0)
                    {
                        m_frameQueue.Dequeue().Dispose();
                    }
                }
            }
            catch (Exception)
            {
                if (ImportationErrorReceived != null)
                {
                    ImportationErrorReceived(this, "MediaImporter: Error while ending the import.");
                }
            }
            // Returned even after an error; it is default(DateTime) if no frame was ever written.
            return m_lastRtpFrameTime;
        }

        /// <summary>
        /// Starts the import
        /// </summary>
        public void StartImport(DateTime startDate, long rtpClock, bool processFramesOnSignal)
        {
            try
            {
                // The signal mode flag is only ever set, never cleared, and the queue exists only
                // in this mode.
                if (processFramesOnSignal)
                {
                    m_processFramesOnSignal = true;
                    m_frameQueue = new Queue<G64FrameInfo>();
                }

                // The builder is configured twice, first with the media type Guid and then with
                // the payload type derived from it.
                m_rtpFrameBuilder.UpdateFrameBuilder(m_mediaType);
                m_rtpFrameBuilder.UpdateFrameBuilder(PayloadTypeHelper.GetPayloadType(m_mediaType));
                m_compressionType = GetCompressionType(m_mediaType);
                // Width, height and pixel format are read here, so SetOutputParams after
                // StartImport has no effect on the open output.
                if (!m_rtpPacketizer.OpenRTPOutput(m_mediaType,
                         startDate,
                         rtpClock,
                         m_width,
                         m_height,
                         m_pix_fmt))
                    throw new Exception();
                // SDP and rotation are applied only when the output opened; a failed open throws
                // before reaching them.
                if (!String.IsNullOrEmpty(m_sdp))
                    m_rtpPacketizer.SetSDP(m_sdp);
                if (m_videoRotation != null)
                    m_rtpPacketizer.SetVideoRotation(m_videoRotation);
            }
            catch (Exception)
            {
                if (ImportationErrorReceived != null)
                {
                    ImportationErrorReceived(this, "MediaImporter: Error while opening the RTP Output.");
                }
            }
        }

        /// <summary>
        /// Sets the video Rotation
        /// </summary>
        /// <param name="rotation">Rotation value</param>
        public void SetVideoRotation(VideoRotation rotation)
        {
            // The rotation is only stored here and is applied to the packetizer at StartImport.
            m_videoRotation = rotation;
        }

        /// <summary>
        /// Sets output parameters for RTP packetizer
        /// </summary>
        /// <param name="width">Width of the video</param>
        /// <param name="height">Height of the video</param>
        /// <param name="pix_fmt">Pixel format (ffmpeg)</param>
        public void SetOutputParams(int width, int height, int pix_fmt)
        {
            // Stored for the next StartImport, which passes them to OpenRTPOutput.
            m_width = width;
            m_height = height;
            m_pix_fmt = pix_fmt;
        }

        /// <summary>
        /// Gets the compression type corresponding to the given media type
        /// </summary>
        /// <param name="mediaType">Media type</param>
        /// <returns>Compression type</returns>
        private static int GetCompressionType(Guid mediaType)
        {
            // Media types are compared one by one; any Guid not listed maps to Unknow.
            if (mediaType == StreamingType.H264)
                return (int)VideoCompressionType.H264;
            if (mediaType == StreamingType.Mpeg4)
                return (int)VideoCompressionType.Mpeg4;
            if (mediaType == StreamingType.Mjpeg)
                return (int)VideoCompressionType.Mjepg;
            if (mediaType == StreamingType.G711)
                return (int)VideoCompressionType.G711;
            if (mediaType == StreamingType.AAC)
                return (int)VideoCompressionType.AAC;
            if (mediaType == StreamingType.L16)
                return (int)VideoCompressionType.L16;
            if (mediaType == StreamingType.ADPCM_MS)
                return (int)VideoCompressionType.AdpcmMs;
            return (int)VideoCompressionType.Unknow;
        }

        /// <summary>
        /// Gets the packetizer corresponding to the given media type
        /// </summary>
        /// <param name="mediaType">Media type</param>
        /// <returns>Packetizer</returns>
        private static RtpPacketizerBase GetPacketizer(Guid mediaType)
        {
            // AAC, G711, L16 and ADPCM_MS get DumbRtpPacketizer and H264 gets H264RtpPacketizer.
            // Any other type, including Mpeg4, Mjpeg and unknown Guids, gets the generic
            // RtpPacketizer.
            if (mediaType == StreamingType.AAC || mediaType == StreamingType.G711 || mediaType == StreamingType.L16 || mediaType == StreamingType.ADPCM_MS)
            {
                return new DumbRtpPacketizer();
            }
            if (mediaType == StreamingType.H264)
            {
                return new H264RtpPacketizer();
            }
            return new RtpPacketizer();
        }

        #endregion Methods

        #region Fields

        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        // The RTP output stream and file writer
        private IG64FileWriter m_archiveFileWriter;

        // ReSharper disable once FieldCanBeMadeReadOnly.Local
        // The buffer pool
        private IBufferPool m_bufferPool;

        // ReSharper disable once InconsistentNaming
        // Compression Type
        private int m_compressionType;

        // To detect redundant calls
        private bool m_disposed;
        private RtpFrameBuilder m_rtpFrameBuilder;
        private RtpPacketizerBase m_rtpPacketizer;
        /// <summary>
        /// Returned by EndImport; it holds the time of the most recent frame written to file.
        /// </summary>
        private DateTime m_lastRtpFrameTime;
        private string m_sdp;
        private VideoRotation m_videoRotation;
        private Guid m_mediaType;
        private bool m_processFramesOnSignal;
        private bool m_firstSignalReceived;
        /// <summary>
        /// This stays null unless StartImport enables signal mode, which is why Dispose and
        /// EndImport check it before draining.
        /// </summary>
        Queue<G64FrameInfo> m_frameQueue;
        private int m_width;
        private int m_height;

        #endregion Fields
    }
}
