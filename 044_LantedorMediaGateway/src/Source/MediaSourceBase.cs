/*
 * Base for media sources. It holds one stream writer, set once through SetWriter, and routes
 * subclass output to it. Data frames from Send reach the writer only while it is set and started.
 * Events from SendEvent go to any set writer; before one exists they are queued, then flushed in
 * order when the writer is assigned or ahead of the next frame or event. Disposal disposes the
 * logger and any events still queued; subclasses supply playback control, SDP generation and
 * source status.
 */
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Source.Writers.Rtsp;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Definitions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Define the base functionnality of a media source.
    /// Base of <see cref="MediaSource"/> and the other media sources.
    /// </summary>
    internal abstract class MediaSourceBase : IMediaSource
    {
        #region Member variables

        /// <summary>
        /// Assigned once by SetWriter and read without a lock; Send and SendEvent copy it to a
        /// local first, so the null check and the use see the same writer.
        /// </summary>
        private IStreamWriter m_streamWriter;
        protected readonly ILogger Logger;
        /// <summary>
        /// Holds events raised while no writer is set. Access is guarded by locking the queue
        /// itself, and it is drained by SendPendingEventQueue or DisposeAsync.
        /// </summary>
        private readonly Queue<EventContent> m_eventQueue;

        #endregion

        #region Properties

        /// <summary>
        /// Gets the video request of last client
        /// </summary>
        public StreamRequest StreamRequest { get; protected set; }

        /// <summary>
        /// Gets the camera id of the last accepted client.
        /// </summary>
        public Guid CameraId
        {
            get
            {
                // Guid.Empty until a StreamRequest has been recorded.
                return StreamRequest?.CameraId ?? Guid.Empty;
            }
        }

        /// <summary>
        /// Gets the session id of the video source.
        /// </summary>
        public StringId<SessionId> SessionId { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the <see cref="MediaSourceBase"/> class.
        /// </summary>
        protected MediaSourceBase()
        {
            Logger = GlobalLogManager.CreateInstanceLogger(this);
            m_eventQueue = new Queue<EventContent>();
        }

        #endregion

        #region IDisposable implementation

        public virtual Task DisposeAsync()
        {
            Logger.Dispose();

            // Events still queued never reached a writer, so they are disposed here instead of
            // being delivered.
            lock (m_eventQueue)
            {
                while (m_eventQueue.Count > 0)
                {
                    m_eventQueue.Dequeue().Dispose();
                }
            }

            // No step here is asynchronous, so an already completed task is returned.
            return TaskEx.CompletedTask;
        }

        #endregion

        #region Public member functions

        public virtual event EventHandler StreamStopped;
        public abstract Task InitializeAsync();
        public abstract Task<StreamRequestResponse> PlayAsync(StreamRequest request);

        public abstract Task<SessionDescriptor> GenerateSdpAsync(StreamRequest request);
        public abstract Task PauseAsync();
        public abstract Task<StreamRequestResponse> ResumeAsync();
        public abstract Task SetPlaySpeedAsync(PlaySpeed speed, Generation generation);
        public abstract Task NextFrameAsync();
        public abstract Task PreviousFrameAsync();
        public abstract Task SetLoopRangeAsync(IDateTimeRange range);
        public abstract Task SetTimelineRangeAsync(IDateTimeRange range);
        public abstract Task SetTranscodingParametersAsync(List<SupportedVideoFormat> supportedVideoFormats, TranscodingParameters transcodingParameters);
        public abstract void ControlPtz(PtzCommandType command, int arg1, int arg2);

        #endregion

        #region Used by subclasses

        protected void Send(Memory.IReferencableData referencable)
        {
            IStreamWriter writer = m_streamWriter;
            // Frames go only to a started writer; with no writer, or one not yet started, the call
            // does nothing. Pending events are flushed first, so they stay ahead of this frame.
            if (writer != null && writer.Started)
            {
                SendPendingEventQueue(writer);
                ((ReferenceCountedBase)referencable).DebugOwner = "MediaSourceBase.Send to " + writer.GetType().Name;
                writer.Enqueue(new ReleasableContent(referencable, StreamChannel.PrimaryData));
            }
        }

        protected void SendEvent(object content)
        {
            IStreamWriter writer = m_streamWriter;
            // Unlike Send, events are handed to the writer even before it has started.
            if (writer != null)
            {
                SendPendingEventQueue(writer);
                writer.Enqueue(new EventContent(content));
            }
            else
            {
                // No writer yet, so the event is kept for SetWriter to deliver later.
                lock (m_eventQueue)
                {
                    m_eventQueue.Enqueue(new EventContent(content));
                }
            }
        }

        #endregion

        #region Public

        /// <summary>
        /// Associate a writer to the source.
        /// </summary>
        /// <param name="writer">The stream writer</param>
        public void SetWriter(IStreamWriter writer)
        {
            Guard.ArgumentNotNull(writer, nameof(writer));

            // The writer cannot be replaced; a second call throws InvalidOperationException.
            if (m_streamWriter != null)
            {
                Logger.TraceError("Writer of MediaSource was already set.");
                throw new InvalidOperationException("Writer of MediaSource was already set.");
            }

            m_streamWriter = writer;
            // Delivers, in order, the events raised before this writer was attached.
            SendPendingEventQueue(writer);
        }

        /// <summary>
        /// Get the <see cref="IStreamWriter"/> if it allows multicast output.
        /// </summary>
        /// <returns>The writer, or null if not multicast.</returns>
        public IStreamWriter GetMulticastWriter()
        {
            // Only a UdpRtspStreamWriter flagged as multicast qualifies; any other writer, or
            // none, yields null.
            UdpRtspStreamWriter multicastWriter = (m_streamWriter as UdpRtspStreamWriter);
            return (multicastWriter?.IsMulticast ?? false) ? multicastWriter : null;
        }
        #endregion

        #region INotifySourceStatus

        public string GetWriterStatus(int tabCount)
        {
            var stringBuilder = new System.Text.StringBuilder();
            if (m_streamWriter != null)
            {
                // The writer reports its own status at the same indentation.
                stringBuilder.Append(m_streamWriter.GetStatus(tabCount));
            }
            else
            {
                // With no writer, an "Output" heading is written with a "No Writer" line one tab
                // deeper.
                stringBuilder.AppendLine(tabCount, "Output");
                stringBuilder.AppendLine(tabCount + 1, "{0}No Writer");
            }

            return stringBuilder.ToString();
        }

        public abstract string GetSourceStatus(int tabCount);


        #endregion

        private void SendPendingEventQueue(IStreamWriter writer)
        {
            Guard.ArgumentNotNull(writer, nameof(writer));

            lock (m_eventQueue)
            {
                // Dequeuing under the lock keeps FIFO order and stops concurrent callers from
                // delivering the same event twice.
                while (m_eventQueue.Count > 0)
                {
                    writer.Enqueue(m_eventQueue.Dequeue());
                }
            }
        }
    }
}
