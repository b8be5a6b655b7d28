/*
 * Exposes HTTP actions that create, reconfigure, control and remove media streaming sessions held
 * by RestListener. PostStream checks the client's request, then CreateStream sets up a session,
 * binds its output to the caller's SignalR connection, and returns a URI built from the request
 * URI and the new stream ID. PutStreamConfiguration and PostDispatch turn the Guid stream ID into
 * a session ID with ToSessionId and forward timeline, loop, speed, transcoding, playback and PTZ
 * changes to the listener. Most listener calls are bounded by DefaultCallTimeout or
 * LongCallTimeout. Failures are logged and mapped to an HTTP result by ToHttpErrorCode.
 */
namespace Lantedor.Media.Gateway.Controllers
{
    using Lantedor;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Extensions;
    using Lantedor.Media.Gateway.Controllers.Api;
    using Lantedor.Media.Gateway.Controllers.Hubs;
    using Lantedor.Media.Gateway.Source;
    using Lantedor.Media.Gateway.Utility;
    using Lantedor.Media.Ptz;
    using Lantedor.Threading.Tasks;
    using Lantedor.Video.DataModel;
    using Lantedor.VideoSurveillance.Common;
    using Lantedor.VideoSurveillance.Common.Definitions;
    using Lantedor.VideoSurveillance.DataModel;
    using Microsoft.AspNet.SignalR;
    using Microsoft.AspNet.SignalR.Hubs;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web.Http;
    using System.Web.Http.Description;

    /// <summary>
    /// Streams.
    /// </summary>
    public class StreamsController : BaseController
    {
        /// <summary>
        /// Create a new stream and retrieve the stream URI.
        /// </summary>
        /// <param name="stream"><see cref="Stream" /></param>
        [ResponseType(typeof(Stream))]
        public async Task<IHttpActionResult> PostStream(Stream stream)
        {
            // The checks run in order, and the first one that fails returns 400 before the
            // listener is called.
            if (stream == null)
            {
                Logger.Debug?.Trace("PostStream > Did not provide a stream object");
                return BadRequest("Provide a stream object");
            }

            // An empty Camera Guid is rejected, so a session is only requested for a stream that
            // names a camera.
            if (stream.Camera == Guid.Empty)
            {
                Logger.TraceDebug("PostStream > Camera GUID must be set");
                return BadRequest("Camera GUID must be set");
            }

            // SelectedVideoFormat and StreamId are filled by CreateStream from the new session, so
            // a request that already sets either one is rejected.
            if (stream.SelectedVideoFormat.HasValue)
            {
                Logger.TraceDebug("PostStream > Selected video format must be done by the server");
                return BadRequest("Selected video format must not be set");
            }

            if (stream.StreamId != Guid.Empty)
            {
                Logger.TraceDebug("PostStream > Stream ID must be provided by the server");
                return BadRequest("Stream ID must be provided by the server");
            }

            // The connection ID is required because BindToSignalR routes the session's events and
            // control channel to that SignalR connection.
            if (string.IsNullOrEmpty(stream.SignalRConnectionId))
            {
                Logger.TraceDebug("PostStream > signalR connection ID must be known");
                return BadRequest("signalR connection ID must be known");
            }

            try
            {
                // The guard skips building the interpolated message when information tracing is
                // off.
                if (Logger.IsInformationEnabled)
                {
                    Logger.TraceInformation($"PostStream > new stream request for {stream.Camera} in {stream.SelectedVideoFormat}/{stream.LiveStreamUsage}");
                }

                // CreateStream also changes the stream in place by setting StreamId and
                // SelectedVideoFormat, so the body returned below carries the values chosen by the
                // server.
                var streamUri = await CreateStream(stream);

                if (Logger.IsInformationEnabled)
                {
                    Logger.TraceInformation($"PostStream > Stream created at {streamUri}");
                }

                // Returns 201 with the stream URI as the location and the updated stream as the
                // body.
                return Created(streamUri, stream);
            }
            catch (Exception exception)
            {
                // Any failure during setup, including a SignalR connection that cannot be found,
                // is logged with the request's stream text and mapped to an HTTP error.
                Logger.Warning?.Trace(
                    new TraceEntry("PostStream > failure...")
                    {
                        Exception = exception,
                        DetailedMessage = stream.ToString()
                    });

                return ToHttpErrorCode(exception);
            }
        }

        /// <summary>
        /// Remove specified stream.
        /// </summary>
        /// <param name="streamId">Id of the stream.</param>
        [ResponseType(typeof(void))]
        public Task<IHttpActionResult> DeleteStream(Guid streamId)
        {
            // Removal does not wait for the session to stop. The client gets 200 OK even when the
            // session does not exist, fails to stop, or times out.
            if (Logger.IsInformationEnabled)
            {
                Logger.TraceInformation($"DeleteStream > removing stream {streamId}");
            }

            // The stop task is not awaited, and its continuation only logs. Outcomes are therefore
            // visible only in the trace and never in the response.
            RestListener.StopAsync(streamId.ToSessionId(), true)
                        .TimeoutAfter(DefaultCallTimeout)
                        .ContinueWith(
                            t =>
                            {
                                if (t.Exception == null)
                                {
                                    return;
                                }

                                // The innermost exception decides the log level: a missing session
                                // is logged at debug, a timeout at info, and anything else as a
                                // warning.
                                var exception = t.Exception.GetDeepestException();

                                if (exception is SessionNotFoundException)
                                {
                                    Logger.Debug?.Trace($"DeleteStream > {streamId} was not found");
                                }
                                else if (exception is TimeoutException)
                                {
                                    Logger.Info?.Trace($"DeleteStream > {streamId} timeouted");
                                }
                                else
                                {
                                    Logger.TraceWarning(exception, "DeleteStream > failure...");
                                }
                            });

            return Task.FromResult((IHttpActionResult)Ok());
        }

        /// <summary>
        /// Updates the stream configuration.
        /// </summary>
        /// <param name="streamId">Id of the stream.</param>
        /// <returns></returns>
        [ResponseType(typeof(Stream))]
        public async Task<IHttpActionResult> PutStreamConfiguration(Guid streamId)
        {
            // Both variables are declared outside the try so that the validation steps after it
            // can use the parsed stream and log the raw JSON.
            Stream stream;
            string jsonContent;

            try
            {
                var content    = Request.Content;
                // The raw body is kept as text so that later validation failures can log exactly
                // what the client sent.
                jsonContent    = content.ReadAsStringAsync().Result;
                // A body that is not valid JSON throws and falls into the catch, which returns
                // 400. A body of JSON null deserializes to null and also returns 400.
                stream         = new System.Web.Script.Serialization.JavaScriptSerializer().Deserialize<Stream>(jsonContent);
                if (stream == null)
                {
                    return BadRequest("Provide a stream object");
                }
            }
            catch (Exception exception)
            {
                Logger.TraceDebug(exception, "Invalid stream object provided...");
                return BadRequest("Provide a well-formed stream object");
            }

            // The null-conditional makes this true only for an empty list. A missing list gives
            // null, which does not equal 0, so that case passes this check.
            if (stream.SupportedVideoFormats?.Count == 0)
            {
                Logger.TraceDebug(new TraceEntry("PutStreamConfiguration > Please set at least one supported video format...").SetDetailedMessage(jsonContent));
                return BadRequest("Please set at least one supported video format");
            }

            // The session was given a format when it was created, so an update must keep a
            // selected format.
            if (stream.SelectedVideoFormat == null)
            {
                Logger.TraceDebug(new TraceEntry("PutStreamConfiguration > Client should not remove the selected video format...").SetDetailedMessage(jsonContent));
                return BadRequest("Client should not remove the selected video format");
            }

            // Transcoding parameters are validated only when the selected format supports
            // transcoding. For other formats they are not checked.
            if (stream.SelectedVideoFormat.Value.SupportTranscoding() && !stream.AreTranscodingParametersValid)
            {
                Logger.TraceDebug(new TraceEntry("PutStreamConfiguration > Provide valid transcoding parameters...").SetDetailedMessage(jsonContent));
                return BadRequest("Provide valid transcoding parameters");
            }

            try
            {
                if (Logger.IsInformationEnabled)
                {
                    Logger.TraceInformation(new TraceEntry("PutStreamConfiguration > Updating stream parameters...").SetDetailedMessage(jsonContent));
                }

                // The settings are applied one after another. If one listener call fails, the
                // calls made before it have already been issued, and the exception becomes an
                // error response.
                await UpdateStreamAsync(streamId.ToSessionId(), stream);
                return Ok(stream);
            }
            catch (Exception exception)
            {
                Logger.TraceWarning(exception, "PutStreamConfiguration > failure...");
                return ToHttpErrorCode(exception);
            }
        }

        /// <summary>
        /// Dispatch a command to the stream.
        /// </summary>
        /// <param name="streamId">Id of the stream.</param>
        /// <param name="dispatch">Command to dispatch.</param>
        [ResponseType(typeof(Stream))]
        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Checked")]
        public async Task<IHttpActionResult> PostDispatch(Guid streamId, string dispatch)
        {
            try
            {
                // The dispatch segment is matched case-insensitively, so "GoToPreset" and
                // "gotopreset" both reach the same branch. A null dispatch throws inside the try
                // and is handled by the catch.
                switch (dispatch.ToLowerInvariant())
                {
                    case "commands":
                        {
                            // An empty body makes ReadAsAsync return null, which is answered with
                            // 400.
                            var command = await Request.Content.ReadAsAsync<PlaybackCommand>();
                            if (command == null)
                            {
                                return BadRequest();
                            }

                            // Playback commands are awaited, so listener failures and timeouts
                            // reach the catch below. PTZ commands are handed to the synchronous
                            // ExecutePtzCommand instead.
                            await ExecuteCommand(streamId.ToSessionId(), command);
                            break;
                        }

                    case "pantilt":
                        {
                            var command = await Request.Content.ReadAsAsync<PanTilt>();
                            if (command == null)
                            {
                                return BadRequest();
                            }

                            ExecutePtzCommand(streamId.ToSessionId(), command);
                            break;
                        }

                    case "zoom":
                        {
                            var command = await Request.Content.ReadAsAsync<PtzZoom>();
                            if (command == null)
                            {
                                return BadRequest();
                            }

                            ExecutePtzCommand(streamId.ToSessionId(), command);
                            break;
                        }

                    case "goto":
                        {
                            var command = await Request.Content.ReadAsAsync<GoToPosition>();
                            if (command == null)
                            {
                                return BadRequest();
                            }

                            ExecutePtzCommand(streamId.ToSessionId(), command);
                            break;
                        }

                    case "gotopreset":
                        {
                            var command = await Request.Content.ReadAsAsync<GoToPreset>();
                            if (command == null)
                            {
                                return BadRequest();
                            }

                            ExecutePtzCommand(streamId.ToSessionId(), command);
                            break;
                        }

                    case "gohome":
                        {
                            // Going home needs no parameters, so the body is not read and a new
                            // command object is built.
                            var command = new GoHome();
                            ExecutePtzCommand(streamId.ToSessionId(), command);
                            break;
                        }

                    case "runpattern":
                        {
                            var command = await Request.Content.ReadAsAsync<RunPattern>();
                            if (command == null)
                            {
                                return BadRequest();
                            }

                            ExecutePtzCommand(streamId.ToSessionId(), command);
                            break;
                        }

                    default:
                        // An unknown dispatch name is logged as a warning and answered with 404
                        // rather than 400.
                        Logger.TraceWarning($"PostDispatch > failed to dispatch {dispatch} for stream {streamId}");
                        return NotFound();
                }

                // Every successful branch returns 200 with no body.
                return Ok();
            }
            catch (Exception exception)
            {
                Logger.TraceWarning(exception, $"PostDispatch > failure on {dispatch}...");
                return ToHttpErrorCode(exception);
            }
        }

        /// <summary>
        /// Create a new stream and retrieve the stream URI.
        /// </summary>
        /// <param name="stream">The stream to create.</param>
        private async Task<Uri> CreateStream(Stream stream)
        {
            // Each session gets its own output stream. It is passed to the listener during setup
            // and made ready only afterwards, in BindToSignalR.
            var outputStream = new WebOutputStream();
            // Setup uses the longer timeout. A timeout or listener failure propagates to
            // PostStream's catch.
            var sessionInformation = await RestListener.SetupAsync(stream, outputStream, AuthenticatedUser).TimeoutAfter(LongCallTimeout);
            // Binding uses sessionInformation.Id directly, so it does not depend on the stream
            // fields that are updated below.
            BindToSignalR(stream, sessionInformation, outputStream);

            // Update the stream with modified information
            stream.StreamId = sessionInformation.Id.ToGuid();
            // This replaces the null that PostStream requires with the format chosen for the
            // session.
            stream.SelectedVideoFormat = sessionInformation.VideoFormat;

            // The URI is the absolute request URI with "/" and the new stream Guid appended, so a
            // POST to <request URI> yields <request URI>/<StreamId>.
            return new Uri((string)$"{Request.RequestUri.AbsoluteUri}/{stream.StreamId}");
        }

        /// <summary>
        /// Bind the specified session to the client signalR connection ID
        /// </summary>
        /// <param name="stream"><see cref="Stream"/></param>
        /// <param name="sessionInformation">The session information returned when the stream
        /// was created using <see cref="StreamsController.PostStream"/></param>
        /// <param name="outputStream">The acting output stream, <see cref="WebOutputStream"/></param>
        private static void BindToSignalR(Stream stream, SessionInfo sessionInformation, WebOutputStream outputStream)
        {
            // The connection ID is recorded in the session's custom state under "SignalR" before
            // the sinks are built.
            sessionInformation.CustomState["SignalR"] = stream.SignalRConnectionId;

            // Both stay null when there is no connection ID. In that case SetReady receives a
            // NoEventSink and a null control channel.
            var syncSink = default(Lantedor.Media.Gateway.Agent.IEventSink);
            ClientChannel controlChannel = null;

            // When called from PostStream this branch always runs, because PostStream already
            // rejects an empty connection ID.
            if (!string.IsNullOrEmpty(stream.SignalRConnectionId))
            {
                // The same client proxy and session Guid back both the event sink and the control
                // channel, so events and control messages reach the same SignalR connection.
                var caller = GetSignalrClientCaller(stream.SignalRConnectionId);
                syncSink = new SignalREventSink(sessionInformation.Id.ToGuid(), caller);
                controlChannel = new SignalRClientChannel(sessionInformation.Id.ToGuid(), caller);
            }

            // The output stream becomes ready only after setup has returned a session ID, because
            // the sinks need that ID.
            outputStream.SetReady(syncSink ?? new Lantedor.Media.Gateway.Agent.NoEventSink(), controlChannel);
        }

        /// <summary>
        /// Get the SignalR client caller.
        /// </summary>
        /// <param name="signalRConnectionId">String that identifies the SignalR connection id
        /// Note: we only need to do things on the clients, hence the <see cref="MediaHub"/>.</param>
        private static dynamic GetSignalrClientCaller(string signalRConnectionId)
        {
            dynamic client = null;
            try
            {
                // Any exception from the hub lookup is swallowed, so a failed lookup and a null
                // result are both reported by the check below.
                client = GlobalHost.ConnectionManager.GetHubContext<MediaHub>().Clients.Client(signalRConnectionId);
            }
            catch { }

            if (client == null)
            {
                // This HubException propagates through CreateStream to PostStream, where it is
                // logged and mapped to an error response.
                throw new HubException($"Cannot find signalr connection id {signalRConnectionId}");
            }

            return client;
        }

        /// <summary>
        /// Update stream.
        /// </summary>
        /// <param name="sessionId">Id of the session to update</param>
        /// <param name="stream">The stream to create.</param>
        private async Task UpdateStreamAsync(StringId<SessionId> sessionId, Stream stream)
        {
            // Sanitizing runs before any range is built from the stream's times.
            stream.SanitizeUtcTime();

            // Update the play range
            if (stream.HasTimeline != null && stream.HasTimeline.Value)
            {
                // The timeline is touched only when HasTimeline is true. A missing or invalid
                // timeline then clears the range by passing null. When HasTimeline is null or
                // false, the session's timeline is left unchanged.
                if (stream.Timeline == null || !stream.Timeline.Validate())
                {
                    await RestListener.SetTimelineRangeAsync(sessionId, null).TimeoutAfter(DefaultCallTimeout);
                }
                else
                {
                    await RestListener.SetTimelineRangeAsync(sessionId, new DateTimeRange(stream.Timeline.Start, stream.Timeline.End)).TimeoutAfter(DefaultCallTimeout);
                }
            }

            // Update the loop range
            if (stream.Loop == null || !stream.Loop.Validate())
            {
                // Unlike the timeline, the loop range is sent on every update. A missing or
                // invalid loop clears it with null.
                await RestListener.SetLoopRangeAsync(sessionId, null).TimeoutAfter(DefaultCallTimeout);
            }
            else
            {
                await RestListener.SetLoopRangeAsync(sessionId, new DateTimeRange(stream.Loop.Start, stream.Loop.End)).TimeoutAfter(DefaultCallTimeout);
            }

            // Update the speed
            if (stream.Speed != null)
            {
                // A speed change carries a generation parsed from the stream, and the assert
                // checks that it is not Generation.None before the speed is applied.
                var generation = Generation.Deserialize(stream.Generation);
                Logger.Assert(!generation.Equals(Generation.None), "Generation must be properly set in stream object, 0 is not a valid value");
                await RestListener.SetSpeedAsync(sessionId, new PlaySpeed(stream.Speed.Value), generation).TimeoutAfter(DefaultCallTimeout);
            }

            // Update the transcoding settings
            var transcodingParameters = Lantedor.Media.Gateway.TranscodingParameters.FromStream(stream);
            // The transcoding parameters and supported formats are sent on every update, even when
            // nothing about them has changed.
            await RestListener.SetTranscodingParametersAsync(sessionId, stream.SupportedVideoFormats, transcodingParameters);
        }

        /// <summary>
        /// Execute a playback command.
        /// </summary>
        /// <param name="sessionId">Id of the stream.</param>
        /// <param name="command">Command to dispatch.</param>
        private async Task ExecuteCommand(StringId<SessionId> sessionId, PlaybackCommand command)
        {
            Logger.Info?.Trace($"ExecuteCommand > stream {sessionId} - {command}");

            switch (command.CommandType)
            {
                case PlaybackCommandType.Play:
                    {
                        // A Play command with a SeekTime seeks there, with the time converted to
                        // UTC if it is local. Without a SeekTime the session returns to live.
                        if (command.SeekTime != null)
                        {
                            var generation = Generation.Deserialize(command.Generation);
                            Logger.Assert(!generation.Equals(Generation.None), "Generation must be properly set in stream object, 0 is not a valid value");

                            var time = command.SeekTime.Value.ToUtcIfLocal();
                            // When no speed is given, null is passed and the seek is made without
                            // a speed.
                            var speed = command.Speed.HasValue ? new PlaySpeed(command.Speed.Value) : null;
                            await RestListener.SeekAsync(sessionId, time, speed, generation).TimeoutAfter(LongCallTimeout);
                        }
                        else
                        {
                            await RestListener.PlayLiveAsync(sessionId).TimeoutAfter(LongCallTimeout);
                        }

                        break;
                    }

                case PlaybackCommandType.Pause:
                    await RestListener.PauseAsync(sessionId).TimeoutAfter(DefaultCallTimeout);
                    break;

                case PlaybackCommandType.Resume:
                    await RestListener.ResumeAsync(sessionId).TimeoutAfter(DefaultCallTimeout);
                    break;

                case PlaybackCommandType.PlayNextFrame:
                    await RestListener.NextFrameAsync(sessionId).TimeoutAfter(DefaultCallTimeout);
                    break;

                case PlaybackCommandType.PlayPreviousFrame:
                    await RestListener.PreviousFrameAsync(sessionId).TimeoutAfter(DefaultCallTimeout);
                    break;

                default:
                    // An unlisted command type throws. PostDispatch catches this and maps it to an
                    // error response.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Execute a Ptz command
        /// </summary>
        /// <param name="sessionId">Id of the stream.</param>
        /// <param name="command">Command to dispatch.</param>
        private void ExecutePtzCommand(StringId<SessionId> sessionId, IPtzCommand command)
        {
            Logger.Info?.Trace($"ExecutePtzCommand > stream {sessionId} - {command}");

            // Both arguments default to 0, which is what the home and stop commands send.
            int arg1 = 0;
            int arg2 = 0;

            switch (command.Type)
            {
                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.HomePositionCommand:
                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.StopZoomCommand:
                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.StopPanTiltCommand:
                    break;

                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.ContinuousMoveCommand:
                    {
                        var panTiltCommand = (PanTilt)command;
                        // A missing pan or tilt counts as 0. Values are clamped to -100..100 and
                        // then truncated by the int cast, so 150 becomes 100 and -42.9 becomes
                        // -42.
                        arg1 = (int)Constrain(panTiltCommand.Pan ?? 0, -100, 100);
                        arg2 = (int)Constrain(panTiltCommand.Tilt ?? 0, -100, 100);
                        break;
                    }

                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.ContinuousZoomCommand:
                    {
                        var zoom = ((PtzZoom)command).Zoom;

                        // The sign becomes a direction flag in arg1 and the magnitude goes into
                        // arg2. A zoom of 35 gives (0, 35), -35 gives (1, 35), 250 gives (0, 100),
                        // and 0 gives (1, 0).
                        var value = (int)Constrain((double)zoom, -100, 100);
                        arg1 = value > 0 ? 0 : 1;
                        arg2 = Math.Abs(value);
                        break;
                    }

                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.AbsoluteMoveCommand:
                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.RelativeMoveCommand:
                    {
                        var pos = (GoToPosition)command;
                        // constrain the PTZ to 'normal' values.
                        double pan = Constrain(pos.Pan, -360, 360);
                        // Pan and tilt are clamped to -360..360, so 400 becomes 360. Zoom is
                        // clamped to 1..100 for absolute moves, so 0 becomes 1, and to -100..100
                        // for relative moves.
                        double tilt = Constrain(pos.Tilt, -360, 360);
                        // absolute zoom moves are expressed as 1x-100x, relative ones as -100 to 100.
                        double zoom = command.Type == Lantedor.Synergis.Common.Enumerations.PtzCommandType.AbsoluteMoveCommand ?
                                    Constrain(pos.Zoom, 1, 100) :
                                    Constrain(pos.Zoom, -100, 100);
                        // The three clamped values are converted into the two integer arguments
                        // that ControlPtz takes.
                        PtzCoordinatesManagerHelpers.ConvertPtzArgument(pan, tilt, zoom, out arg1, out arg2);
                        break;
                    }

                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.PresetCommand:
                    // The preset number, like the pattern number below, goes into arg1, and arg2
                    // stays 0.
                    arg1 = ((GoToPreset)command).Preset;
                    break;

                case Lantedor.Synergis.Common.Enumerations.PtzCommandType.PatternCommand:
                    arg1 = ((RunPattern)command).Pattern;
                    break;

                default:
                    // A command type not handled above throws before anything is sent to the
                    // camera.
                    throw new ArgumentOutOfRangeException();
            }

            // The command type and both arguments go to the listener without an await or timeout,
            // so PostDispatch replies 200 once this call returns.
            RestListener.ControlPtz(sessionId, command.Type, arg1, arg2);
        }
    }
}
