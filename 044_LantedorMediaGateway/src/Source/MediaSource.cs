/*
 * Wraps one media player proxy as the stream source for a single camera request. Player events
 * become an SDP, a first-frame result, forwarded frames and forwarded status events.
 * InitializeAsync must run first: it builds the player configuration from the request, the camera
 * and the user, then starts a timeline poller, and most operations refuse to run until the player
 * engine is initialized. GenerateSdpAsync, PlayAsync and ResumeAsync wait on TaskCompletionSource
 * objects that the player's SDP, frame, state and streaming-status handlers complete, within the
 * agent's LiveRequestTimeout. Fatal errors go through StopStream, which runs once: it announces
 * the error, waits, fails pending waits, disposes and raises StreamStopped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Interfaces.Video;
using Lantedor.Media.Activities;
using Lantedor.Media.Diagnostics;
using Lantedor.Media.Events;
using Lantedor.Media.Gateway.Agent;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.RenderingEngines;
using Lantedor.Media.Gateway.Source.Timeline;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Media.Objects;
using Lantedor.Net.Streaming.Rtp;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Platform.Video.Configurator;
using Lantedor.Synergis.Common;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;
using Lantedor.Threading.Tasks;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.Common.Crypto;
using Lantedor.VideoSurveillance.Common.Definitions;
using Lantedor.VideoSurveillance.Common.Enumerations;
using Lantedor.VideoSurveillance.Interfaces.Video;
using StreamUsage = Lantedor.Synergis.Common.Enumerations.StreamUsage;

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// Source that uses his own media player
    /// </summary>
    internal class MediaSource : MediaSourceBase
    {
        /// <summary>
        /// Supplies the timeouts, RelativeSequenceLength, player cache folder, JPEG defaults and
        /// buffer sizes read throughout this class.
        /// </summary>
        private readonly AgentConfiguration m_agentConfiguration;
        /// <summary>
        /// Created in the constructor and disposed by DisposeAsync; all playback commands and
        /// statistics go through it.
        /// </summary>
        private readonly MediaPlayerProxy m_player;
        /// <summary>
        /// Set once under m_stopStreamLock so that the body of StopStream runs a single time,
        /// whichever error reaches it first.
        /// </summary>
        private bool m_hasStreamStopped;

        private readonly IDatastoreProxy m_proxy;
        /// <summary>
        /// Null until InitializeAsync creates it, which is why DisposeAsync checks it before
        /// unsubscribing.
        /// </summary>
        private TimelinePoller m_timelinePoller;
        private readonly BookmarkProxyRegistry m_bookmarkProxyRegistry;
        /// <summary>
        /// Passed to camera.GetStreams in CreateConfiguration to pick the streams for this subnet.
        /// </summary>
        private readonly Guid m_subnetId;

        /// <summary>
        /// Cached SDP from the player; once set, later GenerateSdpAsync calls return it without
        /// waiting. It is also overwritten with null when playback becomes impossible, so the next
        /// call waits again.
        /// </summary>
        private SessionDescriptor m_sessionDescriptor;
        /// <summary>
        /// Pending SDP wait, read and replaced only under m_sdpLock and cleared once completed.
        /// </summary>
        private TaskCompletionSource<SessionDescriptor> m_awaitSdpTask;
        /// <summary>
        /// Pending first-frame wait; each PlayAsync or ResumeAsync cancels the previous one and
        /// installs a new one.
        /// </summary>
        private TaskCompletionSource<RtpInfo> m_awaitFirstFrameTask;

        /// <summary>
        /// Guards m_sessionDescriptor, m_awaitSdpTask and m_isDisposed.
        /// </summary>
        private readonly object m_sdpLock = new object();
        private readonly object m_reseekManagementLock = new object();
        /// <summary>
        /// Guards m_hasStreamStopped.
        /// </summary>
        private readonly object m_stopStreamLock = new object();

        /// <summary>
        /// Last blocked state seen; the streaming-status handler acts only when this changes.
        /// </summary>
        private bool m_isBlocked;

        /// <summary>
        /// Set by Pause, NextFrame and PreviousFrame and cleared by Resume; OnPlay only resumes the
        /// player when this is false or the request forces play.
        /// </summary>
        private bool m_isExplicitPause;

        /// <summary>
        /// Transcoding parameters merged by GetEncodingParameters when MJPEG is supported; printed
        /// by GetSourceStatus when not null.
        /// </summary>
        private TranscodingParameters m_transcodingParameters;
        /// <summary>
        /// Output formats that decide which encodings GetEncodingParameters offers; filled by
        /// InitializeAsync and replaced by SetTranscodingParametersAsync.
        /// </summary>
        private readonly List<SupportedVideoFormat> m_supportedVideoFormats = new List<SupportedVideoFormat>();
        /// <summary>
        /// Restarted for each play or resume, receives player events while waiting, and is
        /// completed with the outcome; its text goes into the warnings when the wait fails.
        /// </summary>
        private readonly FirstFrameLog m_firstFrameEventLog = new FirstFrameLog();

        /// <summary>
        /// Lets buffering-progress events through at most about once every 500 ms.
        /// </summary>
        private readonly Throttler m_bufferingProgressThrottler =
            new Throttler(TimeSpan.FromMilliseconds(500), false);

        /// <summary>
        /// Start of the current playback sequence as returned by ParsePlaybackSpan;
        /// DateTime.MinValue means none has been set yet.
        /// </summary>
        private DateTime m_sequenceStartTime;
        private bool m_isDisposed;

        /// <summary>
        /// Raised at the end of StopStream, after the source has been disposed.
        /// </summary>
        public override event EventHandler StreamStopped;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="proxy"/>, <paramref name="agentConfiguration" /> or <paramref name="bookmarkRegistry"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="streamRequest" /> is <c>null</c>.</exception>
        internal MediaSource(IDatastoreProxy proxy, AgentConfiguration agentConfiguration, StreamRequest streamRequest,
            BookmarkProxyRegistry bookmarkRegistry, Guid subnetId)
        {
            // Validates every reference argument before any state is assigned.
            Guard.ArgumentNotNull(proxy, nameof(proxy));
            Guard.ArgumentNotNull(agentConfiguration, nameof(agentConfiguration));
            Guard.ArgumentNotNull(streamRequest, nameof(streamRequest));
            Guard.NotNull(bookmarkRegistry, nameof(bookmarkRegistry));

            m_proxy = proxy;
            m_agentConfiguration = agentConfiguration;
            StreamRequest = streamRequest;
            
            // The player is created before its events are wired, and each handler below is removed
            // again in DisposeAsync except the buffering one.
            m_player = new MediaPlayerProxy(false, false, "Player");
            m_bookmarkProxyRegistry = bookmarkRegistry;
            m_subnetId = subnetId;

            m_player.FrameReceived += OnFrameReceived;
            m_player.SdpChange += OnSdpChanged;
            m_player.PlayerStateChanged += OnStateChanged;
            m_player.StreamingStatusChange += OnStreamingStatusChanged;
            m_player.PlaySpeedChange += OnPlaySpeedChanged;
            m_player.UnhandledException += OnUnhandledException;
            m_player.BufferingProgressChanged += OnBufferingProgressChanged;
        }

        public override string ToString()
        {
            // Used as the source name in the timeout and unexpected-exception messages of
            // FirstFrameAsync.
            return $"Source {StreamRequest?.CameraId}\\{StreamRequest?.StreamUsage}";
        }

        #region Async methods

        /// <summary>
        /// Sets up the player for the requested camera and the timeline of its bookmarks and
        /// sequences; the source is usable from then on.
        /// </summary>
        /// <exception cref="CameraNotFoundException">The camera is not in the Directory.</exception>
        public override async Task InitializeAsync()
        {
            // Camera lookup through the datastore proxy; a missing camera stops initialization
            // before the player is touched.
            var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(StreamRequest.CameraId);
            if (camera == null)
                throw new CameraNotFoundException(StreamRequest.CameraId);

            // The request's formats decide the encodings of the pipeline built below.
            m_supportedVideoFormats.AddRange(StreamRequest.SupportedVideoFormats);
            // CreateConfiguration can also throw here, when the user is unknown or no supported
            // encoding remains.
            await m_player.InitializeAsync(CreateConfiguration(StreamRequest, camera));

            // The camera is registered with the bookmark registry before the poller that reads its
            // timeline is built.
            m_bookmarkProxyRegistry.RegisterEntity(StreamRequest.CameraId);
            m_timelinePoller = new TimelinePoller(new TimelineSourceFactory(m_player, m_proxy, StreamRequest.UserGuid, StreamRequest.CameraId));
            // Timeline updates from the poller are forwarded to listeners through
            // OnTimelineUpdated.
            m_timelinePoller.TimelineUpdate += OnTimelineUpdated;
        }

        public override async Task DisposeAsync()
        {
            TaskCompletionSource<SessionDescriptor> awaitSdpTask;
            // The disposed flag is tested and set under the SDP lock, so a second call (for
            // example StopStream after an external dispose) returns immediately; the pending SDP
            // wait is captured under the same lock.
            lock (m_sdpLock)
            {
                if (m_isDisposed)
                {
                    return;
                }

                m_isDisposed = true;
                awaitSdpTask = m_awaitSdpTask;
            }

            if (m_timelinePoller != null)
            {
                m_timelinePoller.TimelineUpdate -= OnTimelineUpdated;
                m_timelinePoller.Dispose();
            }

            // Cancelling the pending waits releases any caller still in GenerateSdpAsync or
            // FirstFrameAsync.
            awaitSdpTask?.TrySetCanceled();
            m_awaitFirstFrameTask?.TrySetCanceled();

            // Player events are unhooked before the player is disposed, so late events no longer
            // reach this source.
            m_player.FrameReceived -= OnFrameReceived;
            m_player.PlayerStateChanged -= OnStateChanged;
            m_player.SdpChange -= OnSdpChanged;
            m_player.StreamingStatusChange -= OnStreamingStatusChanged;
            m_player.PlaySpeedChange -= OnPlaySpeedChanged;
            m_player.UnhandledException -= OnUnhandledException;

            Logger.Debug?.Trace("Disposing media source");
            await m_player.DisposeAsync();
            Logger.Debug?.Trace("Disposing media source > completed");
            // The base class is disposed last, after the player has finished disposing.
            await base.DisposeAsync();
        }

        private void PreloadStream(StreamRequest streamRequest)
        {
            // Live requests preload the live stream unless the camera is a ghost camera.
            if (!streamRequest.StreamUsage.IsPlayback())
            {
                var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(StreamRequest.CameraId);
                if (!camera.IsGhostCamera)
                {
                    m_player.PreloadLiveStream();
                }
            }
            else
            {
                // With a range, ParsePlaybackSpan is given no previous start, so a relative range
                // resolves to its override or to now minus RelativeSequenceLength.
                DateTime start;
                if (streamRequest.Range != null)
                {
                    ParsePlaybackSpan(streamRequest, DateTime.MinValue, out DateTimeSpan span);

                    start = span.StartTime;
                }
                else
                {
                    // Without a range the start defaults to now minus RelativeSequenceLength; with
                    // 60 seconds at 12:00:00 UTC the preload starts at 11:59:00.
                    start = DateTime.UtcNow.Subtract(TimeSpan.FromSeconds(m_agentConfiguration.RelativeSequenceLength));
                }

                // Playback preloads at normal speed with the request's generation.
                m_player.PreloadPlaybackStream(start, PlaySpeed.Normal, streamRequest.Generation);
            }
        }

        /// <summary>
        /// Generates a SDP for this source
        /// </summary>
        /// <exception cref="InvalidOperationException"><see cref="GenerateSdpAsync"/> was called before <see cref="InitializeAsync"/>.</exception>
        public override async Task<SessionDescriptor> GenerateSdpAsync(StreamRequest streamRequest)
        {
            ThrowIfNotInitialized();

            Logger.Debug?.Trace("GenerateSdpAsync");

            TaskCompletionSource<SessionDescriptor> tcs;
            // Under the lock, an SDP that is already known is returned directly; otherwise a new
            // wait is stored for OnSdpChanged to complete.
            lock (m_sdpLock)
            {
                if (m_sessionDescriptor != null)
                {
                    Logger.Info?.Trace(new TraceEntry("GenerateSdpAsync, sdp already exists...")
                        .SetDetailedMessage("{0}", m_sessionDescriptor));
                    return m_sessionDescriptor;
                }

                tcs = m_awaitSdpTask = new TaskCompletionSource<SessionDescriptor>();
            }

            // Preload stream with the start time. Will need to seek otherwise.
            PreloadStream(streamRequest);

            SessionDescriptor sdp;
            try
            {
                // The wait ends within LiveRequestTimeout seconds with an SDP, with null when
                // playback is impossible, with a StreamBlockedException or stop error, or with
                // cancellation on dispose.
                sdp = await tcs.Task.TimeoutAfter(
                    TimeSpan.FromSeconds(m_agentConfiguration.LiveRequestTimeout),
                    "");
            }
            catch (OperationCanceledException)
            {
                // Cancellation is logged with the player state and then passed on to the caller.
                Logger.Info?.Trace($"GenerateSdpASync > Cancelled. Player state is {m_player.State}");
                throw;
            }

            // A ReverseDefault speed on the player is put back to Normal once the SDP is known.
            if (m_player.PlaySpeed == PlaySpeed.ReverseDefault)
                m_player.PlaySpeed = PlaySpeed.Normal;

            // The SDP can be null here, which the log reports as not produced.
            Logger.Info?.Trace(new TraceEntry("GenerateSdpAsync, sdp was {0}produced...", sdp == null ? "not " : string.Empty).SetDetailedMessage("{0}", sdp));
            return sdp;
        }

        /// <summary>
        /// Start playing media file. Wait for the first frame.
        /// </summary>
        /// <param name="request">Request to play with the new parameters</param>
        /// <returns>Returns info regarding the received frame</returns>
        public override async Task<StreamRequestResponse> PlayAsync(StreamRequest request)
        {
            ThrowIfNotInitialized();

            Logger.Info?.Trace("Play: {0}", request?.ToString() ?? "live");

            // A fresh first-frame wait is made for this play.
            var tcs = new TaskCompletionSource<RtpInfo>();

            // Any earlier wait is cancelled first, so a caller still waiting from a previous play
            // returns VideoUnavailable.
            m_awaitFirstFrameTask?.TrySetCanceled();

            m_awaitFirstFrameTask = tcs;
            m_firstFrameEventLog.Restart();

            // OnPlay issues the player commands and returns the requested range for playback or
            // null for live.
            var time = OnPlay(request);

            // Only a request that asks for it waits for the first frame; a null request plays live
            // and returns a zeroed RtpInfo without waiting.
            if (request != null && request.AwaitFirstFrame)
                return await FirstFrameAsync(time);

            return new StreamRequestResponse(new RtpInfo(0, 0, 0), null);
        }

        /// <summary>
        /// Sets the play speed for a media source...
        /// </summary>
        public override Task SetPlaySpeedAsync(PlaySpeed speed, Generation generation)
        {
            ThrowIfNotInitialized();

            Logger.Info?.Trace("SetPlaySpeed {0}", speed);

            // Speed and generation are passed to the player as they are.
            m_player.SetPlaySpeed(speed, generation);
            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Starts playing media file and will stop on the first next frame
        /// </summary>
        /// <returns>A task used for async operations support</returns>
        public override Task NextFrameAsync()
        {
            ThrowIfNotInitialized();

            // Stepping counts as an explicit pause, so a later PlayAsync will not resume
            // automatically.
            m_isExplicitPause = true;
            Logger.Info?.Trace("NextFrame");

            m_player.PlayNextFrame();
            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Start playing media file 
        /// </summary>
        /// <returns>A task used for async operations support</returns>
        public override Task PreviousFrameAsync()
        {
            ThrowIfNotInitialized();

            m_isExplicitPause = true;
            Logger.Info?.Trace("PreviousFrame");

            m_player.PlayPreviousFrame();
            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Pauses the source
        /// </summary>
        /// <returns>Task of the operation</returns>
        public override Task PauseAsync()
        {
            ThrowIfNotInitialized();

            Logger.Info?.Trace("Pause");

            m_player.Pause();

            // Marks the pause as explicit so that OnPlay keeps the player paused unless the next
            // request forces play.
            m_isExplicitPause = true;

            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Starts playing the next file without a skip
        /// </summary>
        /// <returns>Task of the operation</returns>
        public override async Task<StreamRequestResponse> ResumeAsync()
        {
            ThrowIfNotInitialized();

            Logger.Info?.Trace("Resume");

            var tcs = new TaskCompletionSource<RtpInfo>();

            // If a task was running cancel it
            m_awaitFirstFrameTask?.TrySetCanceled();

            m_awaitFirstFrameTask = tcs;
            // The first-frame log restarts so it only records events for this resume.
            m_firstFrameEventLog.Restart();

            m_player.Resume();

            // Clearing the flag lets later PlayAsync calls resume the player again.
            m_isExplicitPause = false;

            // The decision to wait uses the request given to the constructor, not a per-call
            // request.
            if (!StreamRequest.AwaitFirstFrame) return new StreamRequestResponse(new RtpInfo(0, 0, 0), null);

            // A null time means the response carries no time override.
            return await FirstFrameAsync(null);
        }

        /// <summary>
        /// Set a loop on the current playback between two times
        /// </summary>
        public override Task SetLoopRangeAsync(IDateTimeRange range)
        {
            ThrowIfNotInitialized();

            // A null range removes the loop; otherwise the loop runs from the range start to its
            // end.
            if (range == null)
            {
                Logger.Info?.Trace("Remove loop");

                m_player.RemoveLoop();
            }
            else
            {
                Logger.Info?.Trace("Set loop", range.ToString(true));

                m_player.SetLoopRange(range.StartTime, range.EndTime);
            }

            return TaskEx.CompletedTask;
        }

        /// <summary>
        /// Set a timeline around the current playback source's position
        /// </summary>
        public override Task SetTimelineRangeAsync(IDateTimeRange range)
        {
            ThrowIfNotInitialized();

            Logger.Info?.Trace(range == null
                ? "Remove timeline"
                : $"Set timeline to {range.ToString(true)}");

            // The range, null included, is handed to the timeline poller, which InitializeAsync
            // must have created.
            m_timelinePoller.SetTimelineRange(range);

            return TaskEx.CompletedTask;
        }

        public override Task SetTranscodingParametersAsync(List<SupportedVideoFormat> supportedVideoFormats,
            TranscodingParameters transcodingParameters)
        {
            // The formats are replaced first because GetEncodingParameters reads them; if neither
            // MJPEG nor H264 remains, it throws NotSupportedException.
            m_supportedVideoFormats.Clear();
            m_supportedVideoFormats.AddRange(supportedVideoFormats);

            var encodingParameters = GetEncodingParameters(transcodingParameters);

            Logger.Info?.Trace($"SetTranscodingParametersAsync > {encodingParameters}");

            return m_player.SetTranscodingParametersAsync(GetEncodingParameters(transcodingParameters));
        }

        public override void ControlPtz(PtzCommandType command, int arg1, int arg2)
        {
            ThrowIfNotInitialized();

            Logger.Debug?.Trace($"ControlPtz {command} arg1={arg1} arg2={arg2}");

            m_player.ControlPtz(command, arg1, arg2);
        }

        public override string GetSourceStatus(int tabCount)
        {
            // The bit rate is divided by 1000 while it is still above 1000, up to four times;
            // 2,500,000 is divided twice and labelled mb/s, while exactly 1000 stays in b/s.
            var bitRatePerSeconds = m_player.BitRate;
            var bitRateTypePerSeconds = "b/s";

            if (bitRatePerSeconds > 1000)
            {
                bitRatePerSeconds /= 1000;
                bitRateTypePerSeconds = "kb/s";
            }
            if (bitRatePerSeconds > 1000)
            {
                bitRatePerSeconds /= 1000;
                bitRateTypePerSeconds = "mb/s";
            }
            if (bitRatePerSeconds > 1000)
            {
                bitRatePerSeconds /= 1000;
                bitRateTypePerSeconds = "gb/s";
            }
            if (bitRatePerSeconds > 1000)
            {
                bitRatePerSeconds /= 1000;
                bitRateTypePerSeconds = "tb/s";
            }

            var sb = new StringBuilder();
            // Each line is indented by tabCount and the details one level deeper, so the status
            // can nest inside a caller's report.
            sb.AppendLine(tabCount, "Input {0}", m_player.EncodingType);
            sb.AppendLine(tabCount + 1, "{0}x{1} @ {2:.00}fps", m_player.StreamDimension.Width, m_player.StreamDimension.Height, m_player.FrameRate);
            sb.AppendLine(tabCount + 1, "{0:.00} {1} over {2}", bitRatePerSeconds, bitRateTypePerSeconds, m_player.NetworkTransport);
            sb.AppendLine(tabCount + 1, "Packet lost count = {0}", m_player.RtpPacketsLost);
            sb.AppendLine(tabCount + 1, "Last frame received = {0}", m_player.LastRenderedFrameTime.ToLogTime());
            sb.AppendLine(tabCount + 1, "State/Status = {0} - {1}", m_player.State, m_player.StreamingConnectionStatus);
            sb.AppendLine(tabCount + 1, "Speed = {0}", m_player.PlaySpeed);
            // Transcoding parameters only appear once GetEncodingParameters has stored them, which
            // needs MJPEG among the formats.
            if (m_transcodingParameters != null)
            {
                sb.AppendLine(tabCount + 1, "Transcoding parameters");
                sb.AppendLine("{0}", m_transcodingParameters.ToString().Tabify(tabCount + 2));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Handle the first frame retrieval and return the information about the stream
        /// </summary>
        /// <param name="streamRequestTimeResponse">Request range the user asked</param>
        /// <returns>response with the request time override if any</returns>
        private async Task<StreamRequestResponse> FirstFrameAsync(StreamRequestTime streamRequestTimeResponse)
        {
            // The stopwatch scope times the whole wait, including the error paths.
            using (Logger.TraceStopWatch("Waiting for first frame"))
            {
                Logger.Debug?.Trace("Awaiting first frame");

                RtpInfo framePacket;
                try
                {
                    // Waits on the task installed by the calling PlayAsync or ResumeAsync, within
                    // the same LiveRequestTimeout.
                    framePacket = await m_awaitFirstFrameTask.Task.TimeoutAfter(
                        TimeSpan.FromSeconds(m_agentConfiguration.LiveRequestTimeout),
                        "");
                }
                catch (TaskCanceledException)
                {
                    m_firstFrameEventLog.Complete("Cancelled", false);
                    Logger.Debug?.Trace("Await first frame: cancelled");
                    // A cancelled wait (a newer play, or disposal) is reported as unavailable
                    // video, not as an error.
                    return StreamRequestResponse.VideoUnavailable;
                }
                catch (StreamBlockedException exception)
                {
                    m_firstFrameEventLog.Complete("Blocked", false);
                    Logger.Debug?.Trace("Await first frame: stream blocked");
                    // A blocked stream also yields unavailable video, but with the
                    // StreamBlockedException attached.
                    return StreamRequestResponse.VideoUnavailable.WithException(exception);
                }
                catch (TimeoutException exception)
                {
                    m_firstFrameEventLog.Complete("Timeout", false);

                    var message =
                        $"Could not receive first frame of stream within {m_agentConfiguration.LiveRequestTimeout} seconds for {ToString()}...";

                    Logger.TraceWarning(
                        new TraceEntry(message).SetDetailedMessage(m_firstFrameEventLog.ToString()));

                    // The timeout is wrapped in a new exception whose message names the source and
                    // timeout, and that exception is both sent to StopStream and thrown.
                    var streamRequestException = new TimeoutException(message, exception);

                    // No need to wait for this because we already did what we had to do.
                    TaskEx.FireAndForget(StopStream(streamRequestException));

                    throw streamRequestException;
                }
                catch (Exception exception)
                {
                    m_firstFrameEventLog.Complete(exception.ToString(), false);

                    Logger.TraceWarning(new TraceEntry(exception,
                            $"Await first frame: Unexpected exception for {ToString()}...")
                        .SetDetailedMessage(m_firstFrameEventLog.ToString()));

                    // Any other failure stops the stream and is rethrown unchanged.
                    TaskEx.FireAndForget(StopStream(exception));

                    throw;
                }

                // RtpInfo.Empty arrives for a live ghost camera, for a frame without RTP data, or
                // when the player state makes playback impossible.
                if (framePacket == RtpInfo.Empty)
                {
                    m_firstFrameEventLog.Complete("rtp info null", false);
                    Logger.Info?.Trace("Await first frame: couldn't retrieve rtpInfo");
                    var result = StreamRequestResponse.VideoUnavailable;
                    // A MissingCertificate player state attaches a MissingCertificateException to
                    // the unavailable response.
                    if (m_player.State == PlayerState.MissingCertificate)
                        result = result.WithException(new MissingCertificateException());
                    return result;
                }

                Logger.Debug?.Trace("Await first frame: first frame found! {0}", framePacket);

                m_firstFrameEventLog.Complete("Completed", true);
                // The response pairs the first packet's SSRC, sequence and timestamp with the time
                // range the play asked for.
                return new StreamRequestResponse(framePacket, streamRequestTimeResponse);
            }
        }

        #endregion

        #region Async event handler

        /// <summary>
        /// Requires request.Range to be non-null; returns the time used as the sequence start and
        /// outputs the resolved span. Example: a relative range with no override, no previous start
        /// and RelativeSequenceLength 30 uses now minus 30 seconds as the anchor for GetSpan.
        /// </summary>
        private DateTime ParsePlaybackSpan(StreamRequest request, DateTime previousStartTime, out DateTimeSpan playbackSpan)
        {
            var requestTime = DateTime.MinValue;
            // For a relative range, a range override has priority over the previous start. The
            // default start of now minus RelativeSequenceLength seconds is used only when there is
            // no previous start. Otherwise the previous start is reused and passed to GetSpan.
            // For an absolute range, the span start becomes the new sequence start.
            if (request.Range.IsRelative)
            {
                if (request.HasRangeOverride)
                {
                    requestTime = request.RangeOverride;
                }
                else if (previousStartTime == DateTime.MinValue)
                {
                    requestTime = DateTime.UtcNow - TimeSpan.FromSeconds(m_agentConfiguration.RelativeSequenceLength);
                }
                else
                {
                    requestTime = previousStartTime;
                }

                playbackSpan = request.Range.GetSpan(requestTime);
            }
            else
            {
                // An absolute range resolves without an anchor, and its start becomes the returned
                // time.
                playbackSpan = request.Range.GetSpan();
                requestTime = playbackSpan.StartTime;
            }

            return requestTime;
        }

        /// <returns>null if live, request.Range or request.RangeOverride if playback</returns>
        private StreamRequestTime OnPlay(StreamRequest request)
        {
            // A null request or a non-playback usage plays live.
            if (request == null || !request.StreamUsage.IsPlayback())
            {
                var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(StreamRequest.CameraId);
                if (!camera.IsGhostCamera)
                {
                    m_player.PlayLive();
                }
                else
                {
                    // A ghost camera has no live stream, so the first-frame wait is completed at
                    // once with Empty and FirstFrameAsync returns VideoUnavailable without timing
                    // out.
                    m_awaitFirstFrameTask.TrySetResult(RtpInfo.Empty);
                }

                return null;
            }

            var timeRequest = request.Range;

            if (timeRequest == null)
                throw new InvalidOperationException($"range not set in playback request: {request}");

            // Storing the start lets a later relative request without an override reuse the same
            // sequence start.
            m_sequenceStartTime = ParsePlaybackSpan(request, m_sequenceStartTime, out DateTimeSpan playbackSpan);

            // Only RTP output bounds the player to the resolved span.
            if (request.Format == SupportedVideoFormat.Rtp)
            {
                m_player.SetSpecificPlaybackRange(new DateTimeRange(playbackSpan.StartTime, playbackSpan.EndTime));
            }

            // The speed in the request wins; without one the player's current speed is kept.
            var playSpeed = request.PlaySpeedChange ?? m_player.PlaySpeed;

            m_player.SeekWithGeneration(playbackSpan.StartTime, playSpeed, request.Generation);

            // An explicit pause stays in force after the seek unless the request sets ForcePlay.
            if (!m_isExplicitPause || request.ForcePlay)
            {
                m_player.Resume();
            }

            // Returned so that FirstFrameAsync can echo the range in its response.
            return timeRequest;
        }

        private void OnSdpChanged(object sender, SdpChangeEventArgs e)
        {
            // Recorded in the first-frame log before the pending SDP request is completed.
            m_firstFrameEventLog.Event("Sdp received");
            CompletePendingSdpRequest(e.SessionDescriptor);
        }

        private void CompletePendingSdpRequest(SessionDescriptor sdp)
        {
            TaskCompletionSource<SessionDescriptor> tcs;
            // The SDP is cached and the pending wait is taken under the lock, but the task is
            // completed after the lock is released.
            lock (m_sdpLock)
            {
                Logger.Debug?.Trace(new TraceEntry("Sdp received from media player...").SetDetailedMessage("{0}", sdp));

                m_sessionDescriptor = sdp;
                tcs = m_awaitSdpTask;
                m_awaitSdpTask = null;
            }

            // A null SDP is also cached and delivered, so GenerateSdpAsync returns null to its
            // waiting caller.
            tcs?.TrySetResult(sdp);
        }

        private void CompletePendingSdpRequest(Exception exception)
        {
            TaskCompletionSource<SessionDescriptor> tcs;
            lock (m_sdpLock)
            {
                Logger.Debug?.Trace(exception, "Exception on pending sdp request...");

                tcs = m_awaitSdpTask;
                m_awaitSdpTask = null;
            }

            // A null exception cancels the wait instead of failing it.
            if (exception != null)
                tcs?.TrySetException(exception);
            else
                tcs?.TrySetCanceled();
        }

        private void CompleteFirstFrameRequest(FrameReceivedEventArgs e)
        {
            // With no wait installed, or one already cancelled, frames have nothing to complete;
            // TrySetResult ignores later frames, so only the first frame after each play counts.
            if (m_awaitFirstFrameTask != null && !m_awaitFirstFrameTask.Task.IsCanceled)
            {
                RtpInfo framePacket;
                if (e?.Data is RtpFrameData data)
                {
                    // For RTP data the reported info comes from the first packet of the frame; any
                    // other data, or null event args, gives RtpInfo.Empty.
                    var first = data.Frame.First();
                    framePacket = new RtpInfo(first.Ssrc, first.Sequence, first.TimeStamp);
                }
                else
                {
                    framePacket = RtpInfo.Empty;
                }

                m_awaitFirstFrameTask.TrySetResult(framePacket);
            }
        }

        private void CompleteFirstFrameRequest(Exception exception = null)
        {
            // With no exception the wait is cancelled, which FirstFrameAsync turns into
            // VideoUnavailable.
            if (exception == null)
                m_awaitFirstFrameTask?.TrySetCanceled();
            else
                m_awaitFirstFrameTask?.TrySetException(exception);
        }

        private void OnStreamingStatusChanged(object sender, StreamingConnectionStatusChangeEventArgs e)
        {
            Logger.Debug?.Trace($"Received streaming status: {e.Status}");

            m_firstFrameEventLog.Event($"Streaming status {e.Status}");

            // The handler reacts only when the blocked state changes.
            var isBlocked = e.Status == StreamingConnectionStatus.Blocked;
            if (isBlocked != m_isBlocked)
            {
                m_isBlocked = isBlocked;
                Logger.Info?.Trace("Stream is {0}.", isBlocked ? "blocked" : "not blocked anymore");

                // If first frame has already been reached then this event is essentialy useless. It
                // will be sent once, but no subsequent attempts to resume/play... will ever notify
                // the user of the blocked stream.
                CompletePendingSdpRequest(new StreamBlockedException());
                CompleteFirstFrameRequest(new StreamBlockedException());
            }
            // Every status is forwarded to listeners, whether or not the blocked state changed.
            SendEvent(e);
        }

        private void OnPlaySpeedChanged(object sender, PlaySpeedChangeEventArgs e)
        {
            Logger.Debug?.Trace($"Received play speed: {e.Speed}");
            // Only the new speed value is forwarded.
            SendEvent(e.Speed);
        }

        private void OnTimelineUpdated(object sender, TimelineEventsUpdateEventArgs e)
        {
            Logger.Debug?.Trace(
                new TraceEntry($"Received timeline update for range {e.Updates.Range.ToString(true)}...")
                    .SetDetailedMessage(e.Updates.Events.StringJoin(Environment.NewLine)));
            // The update is forwarded as it is, after its events are logged at debug level.
            SendEvent(e.Updates);
        }

        private void OnStateChanged(object sender, PlayerStateChangedEventArgs e)
        {
            Logger.Debug?.Trace($"Received player state: {e.State}");

            m_firstFrameEventLog.Event($"State: {e.Previous} -> {e.State}");

            // An unhandled-error state stops the stream in the background with the player's error
            // details before the state is forwarded.
            if (e.State == PlayerState.UnhandledError)
            {
                var exception = new UnhandledErrorStateException(m_player.ErrorDetails);

                // No need to wait for this because we already did what we had to do.
                TaskEx.FireAndForget(StopStream(exception));

                SendEvent(e.State);

                Logger.Info?.Trace("Player turns to error (details is {0}).", m_player.ErrorDetails);
            }
            else
            {
                SendEvent(e.State);

                // A state that makes playback impossible ends both pending waits.
                if (e.State.IsPlaybackImpossible(true))
                {
                    if (e.State == PlayerState.UnhandledError)
                    {
                        CompletePendingSdpRequest(new UnhandledPlayerStateException(e.State));
                        CompleteFirstFrameRequest(new UnhandledPlayerStateException(e.State));
                    }
                    else
                    {
                        // The null SDP and null frame args make GenerateSdpAsync return null and
                        // FirstFrameAsync return VideoUnavailable, instead of both waiting for the
                        // timeout.
                        CompletePendingSdpRequest((SessionDescriptor)null);
                        CompleteFirstFrameRequest((FrameReceivedEventArgs)null);
                    }
                }
            }
        }

        private void OnBufferingProgressChanged(object sender, BufferingProgressChangedEventArgs e)
        {
            // The throttler limits forwarding, but 100 percent always passes so listeners see
            // buffering finish.
            if (m_bufferingProgressThrottler.IsAllowed() || e.BufferingProgressPercentage == 100)
            {
                Logger.Debug?.Trace($"Received buffering progress: {e.BufferingProgressPercentage}");
                SendEvent(e);
            }
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // The exception object is cast to Exception, both for the log and for StopStream.
            Logger.Info?.Trace((Exception)e.ExceptionObject, "Received unhandled exception...");
            m_firstFrameEventLog.Event($"Exception {e}");

            // No need to wait for this because we already did what we had to do.
            TaskEx.FireAndForget(StopStream((Exception)e.ExceptionObject));
        }

        private void OnFrameReceived(object sender, FrameReceivedEventArgs e)
        {
            // The first-frame wait is completed for any frame kind, before the kind is filtered.
            CompleteFirstFrameRequest(e);

            Logger.Performance?.Trace($"Received {e.FrameKind} - {e.FrameTime.ToLogTime()}");

            // Only I, P, B and T frames are sent on to the consumer; other kinds are dropped.
            switch (e.FrameKind)
            {
                case FrameKind.I:
                case FrameKind.P:
                case FrameKind.B:
                case FrameKind.T:
                    Send(e.Data);
                    break;
            }
        }
        
        private Task StopStream(Exception exception)
        {
            // The player's own error details are used if it has any; otherwise the exception
            // message is wrapped with ErrorCode.NoError.
            return StopStream(new UnhandledErrorStateException(
                m_player.ErrorDetails ?? new ErrorDetails(ErrorCode.NoError, exception.Message)));
        }

        private async Task StopStream(UnhandledErrorStateException exception)
        {
            // Only the first call gets past this check; later calls just log and return.
            lock (m_stopStreamLock)
            {
                if (m_hasStreamStopped)
                {
                    Logger.Info?.Trace(exception,
                        "An attempt to stop a stream was made but the stream has already stopped before...");
                    return;
                }

                m_hasStreamStopped = true;
            }

            // Listeners receive the error details before the pending waits are failed and the
            // source is disposed.
            SendEvent(exception.ErrorDetails);

            // We need this to leave time for event handlers to read the error event on their thread.
            await Task.Delay(2000);

            // Pending SDP and first-frame waits fail with this exception after the delay.
            CompletePendingSdpRequest(exception);
            CompleteFirstFrameRequest(exception);

            // DisposeAsync returns at once if the source has already been disposed.
            await DisposeAsync();

            // StreamStopped is raised only after disposal has finished.
            StreamStopped.Raise(this, EventArgs.Empty);
        }

        #endregion

        #region Media player configuration methods

        protected MediaPlayerConfiguration CreateConfiguration(StreamRequest streamRequest,
            IBOCamera camera)
        {
            // Any playback usage maps to ArchiveViewing; other usages are cast through byte into
            // the platform StreamUsage enumeration.
            var streamUsage = streamRequest.StreamUsage.IsPlayback()
                ? StreamUsage.ArchiveViewing
                : (StreamUsage)(byte)streamRequest.StreamUsage;

            // A federated camera replaces the usage with its federation stream usage.
            if (camera.IsFederated)
            {
                streamUsage = camera.FederationStreamUsage;
            }

            // Message customer is here because the way the source was built before was that it mostly assumed rtp and message customer cannot use replay stream (sets the last request received frame as first frame of a sequence of event to play to client)
            var usage = streamRequest.Format == SupportedVideoFormat.Rtp || streamRequest.Format == SupportedVideoFormat.MessageCustomer
                ? MediaComponentUsage.AvSecurityCenter
                : MediaComponentUsage.VideoSdkServer;

            // RTP and MessageCustomer outputs use a decoding pipeline, which counts as live
            // retransmission only for live RTP; all other formats get a transcoding pipeline from
            // CreatePipelineConfiguration.
            PipelineConfiguration pipelineConfiguration;
            if (usage != MediaComponentUsage.VideoSdkServer)
            {
                pipelineConfiguration = new DecodingPipelineConfiguration()
                {
                    IsLiveRetransmission = !streamRequest.StreamUsage.IsPlayback() && streamRequest.Format == SupportedVideoFormat.Rtp
                };
            }
            else
            {
                pipelineConfiguration = CreatePipelineConfiguration(streamRequest);
            }

            // A missing user throws, and the message includes whether the proxy is logged on.
            var user = m_proxy.EntityManager.GetEntity<IBOUser>(streamRequest.UserGuid);
            if (user == null) throw new Exception($"Cannot find user {streamRequest.UserGuid}. Proxy is logged on: {m_proxy.IsLoggedOn}");

            // Shared playback and smooth reverse playback are off, and the stream is received over
            // UDP unicast with no adapter binding.
            var mediaPlayerConfiguration =
                new MediaPlayerConfiguration(pipelineConfiguration,
                    streamRequest.CameraId,
                    m_proxy)
                {
                    AllowSharedPlayback = false,
                    IsSmoothReversePlaybackEnabled = false,
                    NetworkTransport = NetworkTransport.UdpUnicast,
                    NetworkAdapterBinding = PhysicalAddress.None,
                    PlaybackVideoSources = new List<PlaybackSourceSelection>(),
                    StreamUsage = streamUsage,
                    Usage = usage,
                    SpecificRenderingEngineFactory = null
                };

            // A zero limitation from the user leaves the configuration's own value in place.
            if (user.ArchiveViewingLimitation != TimeSpan.Zero)
                mediaPlayerConfiguration.ArchiveViewingLimitation = user.ArchiveViewingLimitation;

            // The player refreshes its stream statistics once a minute.
            mediaPlayerConfiguration.StreamStatisticsRefreshInterval = TimeSpan.FromMinutes(1);

            // The streams come from the camera for this source's subnet and the usage chosen
            // above.
            mediaPlayerConfiguration.Streams.OverrideWith(camera.GetStreams(m_subnetId, streamUsage));

            var isFederationUser = false;
            var ApplicationGuid = m_proxy.ApplicationGuid;
            var UserApplicationGuid = streamRequest.UserGuid;

            // IsFederated is equivalent to Federation Camera OR Federation Archive
            if (camera.IsFederated)
            {
                // For a federated camera, the values sent below come from the camera's federation
                // user and master role, not from the request and proxy.
                isFederationUser = true;
                UserApplicationGuid = camera.FederationUserId;
                ApplicationGuid = camera.Owners.MasterRole;
            }
            // These keyed entries go to the player along with the configuration; the limitation
            // entry carries the value set just above, or the configuration default when the user
            // has none.
            mediaPlayerConfiguration.AdditionalParameters.Add("IsFederationUser", isFederationUser);
            mediaPlayerConfiguration.AdditionalParameters.Add("ApplicationGuid", UserApplicationGuid);
            mediaPlayerConfiguration.AdditionalParameters.Add("UserApplicationGuid", ApplicationGuid);
            mediaPlayerConfiguration.AdditionalParameters.Add("SETUP_ArchiveViewingLimitation2", mediaPlayerConfiguration.ArchiveViewingLimitation);
            // A requested file is looked up under the player cache folder and played through a G64
            // file filter.
            if (!string.IsNullOrEmpty(streamRequest.File))
            {
                var path = Path.Combine(m_agentConfiguration.PlayerCacheFolder, streamRequest.File);
                try
                {
                    // A relative file name such as ../other.g64, or an absolute path, resolves
                    // outside the cache folder and is refused with a warning.
                    if (IsInsideFolder(m_agentConfiguration.PlayerCacheFolder, path))
                    {
                        mediaPlayerConfiguration.FileFilter =
                            new G64FileFilter(new VideoFile(path));
                    }
                    else
                    {
                        Logger.TraceWarning("File for playback is outside of the player cache folder: {0}", path);
                    }
                }
                catch (FileNotFoundException)
                {
                    // A missing or unreadable file only logs a warning and leaves no file filter,
                    // so the configuration is still returned.
                    Logger.TraceWarning("File for playback not found at {0}", path);
                }
                catch (Exception e)
                {
                    Logger.TraceWarning(e, "Error while opening file at {0}...", path);
                }
            }

            return mediaPlayerConfiguration;
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // An empty folder stands for the current directory; full paths resolve any . and ..
            // segments before comparing.
            var root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            // Adding a trailing separator keeps a folder named cache from matching a sibling path
            // such as cache2\file.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()) &&
                !root.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }

            // The comparison is an ordinal, case-insensitive prefix test on the full paths.
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private PipelineConfiguration CreatePipelineConfiguration(StreamRequest streamRequest)
        {
            // The transcoding pipeline drops incomplete frames and takes its encoded-frame
            // capacity from the agent configuration.
            var transcodingConfig = new TranscodingPipelineConfiguration(GetEncodingParameters(streamRequest.TranscodingParameters))
            {
                DropIncompleteFrames = true,
                EncodedFrameCapacity = m_agentConfiguration.EncodedFrameBufferCapacity
            };

            return transcodingConfig;
        }

        private EncodingParameters GetEncodingParameters(TranscodingParameters transcodingParameters)
        {
            var result = new List<SupportedEncoding>();
            var minimumFrameRateInterval = TimeSpan.Zero;

            // With MJPEG supported, the incoming parameters are merged into the stored ones
            // through Update, or stored directly the first time.
            if (m_supportedVideoFormats.Contains(SupportedVideoFormat.Mjpeg))
            {
                m_transcodingParameters = m_transcodingParameters != null
                    ? m_transcodingParameters.Update(transcodingParameters)
                    : transcodingParameters;

                Resolution? resolution;
                if (m_transcodingParameters != null)
                {
                    // Server-default or unspecified resolution uses JpegMaxResolution, a specific
                    // one uses its value, and any other source leaves the resolution null.
                    resolution = m_transcodingParameters.Resolution.Source == ConfigurationSource.UseServerDefault ||
                                 m_transcodingParameters.Resolution.Source == ConfigurationSource.Unspecified
                        ? m_agentConfiguration.JpegMaxResolution
                        :
                        m_transcodingParameters.Resolution.Source == ConfigurationSource.UseSpecific
                            ? m_transcodingParameters.Resolution.Value
                            : default(Resolution?);

                    // The minimum update interval follows the same rule with JpegUpdateRate,
                    // falling back to zero for any other source.
                    minimumFrameRateInterval = m_transcodingParameters.MinimumFrameRateUpdate.Source ==
                                               ConfigurationSource.UseServerDefault ||
                                               m_transcodingParameters.MinimumFrameRateUpdate.Source ==
                                               ConfigurationSource.Unspecified
                        ? m_agentConfiguration.JpegUpdateRate
                        : m_transcodingParameters.MinimumFrameRateUpdate.Source ==
                          ConfigurationSource.UseSpecific
                            ? m_transcodingParameters.MinimumFrameRateUpdate.Value
                            : TimeSpan.Zero;
                }
                else
                {
                    // With no parameters at all, both values come from the agent configuration.
                    resolution = m_agentConfiguration.JpegMaxResolution;
                    minimumFrameRateInterval = m_agentConfiguration.JpegUpdateRate;
                }

                result.Add(new SupportedEncoding(EncodingType.Jpeg, resolution));
            }

            if (m_supportedVideoFormats.Contains(SupportedVideoFormat.H264))
            {
                // H264 is offered with no resolution limit.
                result.Add(new SupportedEncoding(EncodingType.H264, null));
            }

            // Neither MJPEG nor H264 among the formats leaves nothing to encode, so the request is
            // refused.
            if (result.Count == 0)
            {
                throw new NotSupportedException(
                    $"No supported encoding for transcoding parameters. Supported video formats are not compatible [{m_supportedVideoFormats.StringJoin(", ")}]");
            }

            // The interval from the MJPEG branch, zero when it did not run, becomes the minimum
            // frame update rate.
            var encodingParameters = new EncodingParameters(result.ToArray())
            {
                MinimumFrameUpdateRate = minimumFrameRateInterval,
                UseIntelMediaSdk = m_agentConfiguration.UseIntelMediaSdk
            };

            return encodingParameters;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Throw an exception if the source wasn't initialized asynchronously
        /// </summary>
        /// <exception cref="MediaComponentInitializationException">If the source isn't initialized when trying to invoke an operation on it</exception>
        private void ThrowIfNotInitialized()
        {
            // The check uses the player's own engine-initialized flag, which InitializeAsync sets
            // up through m_player.InitializeAsync.
            if (!m_player.IsEngineInitialized)
            {
                throw new MediaComponentInitializationException("Cannot invoke method, media source is not initialized.");
            }
        }

        #endregion
    }
}
