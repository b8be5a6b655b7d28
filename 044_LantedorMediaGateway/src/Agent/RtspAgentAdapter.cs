/*
 * Runs an RTSP server for the media gateway and turns each client request into calls on the media
 * streaming agent. The RtspServer raises MessageReceived, and the handler sends each request to an
 * async method chosen by its RTSP method. Those methods check the user, build StreamRequest
 * objects keyed by the RTSP session id, await the agent and answer through the server callback.
 * Failures are unwrapped in HandleErrorResponse and mapped to RTSP status codes; anything unmapped
 * is rethrown and answered with InternalServerError by a shared continuation. Describe can answer
 * with a redirect to another gateway, and server stream ends are re-raised as StreamEnd with the
 * session id.
 */
using System;
using System.Linq;
using System.Net;
using System.Runtime.ExceptionServices;
using System.Threading.Tasks;
using System.Web;
using Lantedor.Diagnostics.Logging;
using Lantedor.Diagnostics.Logging.Core;
using Lantedor.Extensions;
using Lantedor.Media.Core;
using Lantedor.Media.Events;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Source;
using Lantedor.Media.Gateway.Source.Writers.Rtsp;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Message.Authentication;
using Lantedor.Net.Streaming.Rtsp.Requests;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Synergis.Common;
using Lantedor.VideoSurveillance.Common.Crypto;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// It is implementation of RTSP server which expose public interface for streaming agent class.
    /// This class is in charge of talking to client through Rtsp protocol and
    /// relay talk (request and response) to the StreamingAgent.
    /// </summary>
    public class RtspAgentAdapter : Loggable, IRtspAgentAdapter, IPasswordProvider
    {

        //--------------------------------------------------------------------
        // Private attributes
        //--------------------------------------------------------------------
        private readonly IMediaStreamingAgent m_streamingAgent;
        /// <summary>
        /// Passed to every RtspStreamWriterFactory built in SetupAsync, so the writers know the
        /// gateway role.
        /// </summary>
        private readonly IMediaGatewayRole m_gatewayRole;
        /// <summary>
        /// Owned by this adapter: created in the constructor, unsubscribed and disposed in
        /// OnDispose.
        /// </summary>
        private readonly IRtspServer m_rtspServer;

        //--------------------------------------------------------------------
        // Public attributes
        //--------------------------------------------------------------------
        /// <summary>
        /// Server listen port
        /// </summary>
        public int ListenPort { get; }

        //--------------------------------------------------------------------
        // Public events
        //--------------------------------------------------------------------
        /// <summary>
        /// Event when server close a stream connection.
        /// </summary>
        public event EventHandler<EventArgs<StringId<SessionId>>> StreamEnd;

        //--------------------------------------------------------------------
        // Constructor
        //--------------------------------------------------------------------
        internal RtspAgentAdapter(IMediaStreamingAgent streamingAgent, IMediaGatewayRole gatewayRole, int rtspListeningPort, bool isAuthenticationEnabled)
        {
            // Every request handler reaches this agent through the same instance, keyed by the
            // RTSP session id sent in the request headers.
            m_streamingAgent = streamingAgent;
            m_gatewayRole = gatewayRole;

            // The adapter itself is one of the arguments, and as an IPasswordProvider it answers
            // GetPassword by asking the streaming agent.
            m_rtspServer = new RtspServer(rtspListeningPort, nameof (MediaGateway), TimeSpan.Zero, new RtspUriBuilder<RtspServerUri>(), false, "", null, this, RtspServer.IpVersion.IPv4Only, 0, -1);
            ListenPort = rtspListeningPort;
            // The flag is kept on the server, and DescribeAsync and SetupAsync read it on every
            // request to decide whether an Authorization header and a known user are required.
            m_rtspServer.IsAuthenticationEnabled = isAuthenticationEnabled;
            // Subscribing last means no message can reach the handlers before the fields above are
            // assigned.
            m_rtspServer.MessageReceived += RtspServer_MessageReceived;
            m_rtspServer.StreamEnd += RtspServer_StreamEnd;
        }

        //--------------------------------------------------------------------
        // Override from Loggable
        //--------------------------------------------------------------------
        protected override void OnDispose()
        {
            base.OnDispose();

            // Handlers are detached before the server is disposed, so no request or stream-end
            // callback runs on a disposed adapter.
            m_rtspServer.MessageReceived -= RtspServer_MessageReceived;
            m_rtspServer.StreamEnd -= RtspServer_StreamEnd;
            ((IDisposable)m_rtspServer).Dispose();
        }

        /// <summary>
        /// Turns the server's raw session string into a typed StringId so subscribers get the same
        /// key the agent uses for that session.
        /// </summary>
        private void RtspServer_StreamEnd(object sender, RtspStreamEndArgs e)
        {
            Logger.Info?.Trace("RtspServer_StreamEnd Session: Teardown of session {0}", e.Session);
            StreamEnd.Raise(this, new EventArgs<StringId<SessionId>>(new StringId<SessionId>(e.Session)));
        }

        /// <summary>
        /// Entry point for every message on every connection; it only starts the work, because each
        /// handler is async and answers on its own.
        /// </summary>
        private void RtspServer_MessageReceived(object sender, RtspMessageReceivedEventArgs e)
        {
            // The sender is expected to be the server callback; when it is not, requests are not
            // processed and no response can be sent.
            var callback = sender as IRtspServerCallback;

            // Handlers catch their own failures, but an exception thrown outside their try blocks,
            // or rethrown by HandleErrorResponse, faults the task and is answered here with
            // InternalServerError.
            Action<Task> checkForException = antecedent =>
            {
                if (antecedent.Exception != null)
                {
                    Logger.TraceError(antecedent.Exception, e.ToString());
                    SendResponse(callback, e, RtspResponseStatusCodes.InternalServerError);
                }
            };

            // The request line and session go to the info log; the full message is attached only
            // as the detailed text.
            Logger.Info?.Trace(new TraceEntry($"IN > {e.Message.FirstLine} (Session:{e.Message.Header.Session})")
                .SetDetailedMessage(e.ToString()));

            // This try covers only the synchronous start of a handler; once a handler awaits, its
            // exceptions reach checkForException instead.
            try
            {
                var request = e.Message as RtspRequest;
                if (callback != null && request != null)
                {
                    // Each handler's task gets the same continuation, run synchronously on the
                    // thread that completes it, so errors are logged and answered without another
                    // scheduling hop.
                    switch (request.Method)
                    {
                        case RtspMethodTypes.Describe:
                            DescribeAsync(callback, e).ContinueWith(checkForException, TaskContinuationOptions.ExecuteSynchronously);
                            break;

                        case RtspMethodTypes.Setup:
                            SetupAsync(callback, e).ContinueWith(checkForException, TaskContinuationOptions.ExecuteSynchronously);
                            break;

                        case RtspMethodTypes.Play:
                            PlayAsync(callback, e).ContinueWith(checkForException, TaskContinuationOptions.ExecuteSynchronously);
                            break;

                        case RtspMethodTypes.Pause:
                            PauseAsync(callback, e).ContinueWith(checkForException, TaskContinuationOptions.ExecuteSynchronously);
                            break;

                        case RtspMethodTypes.Teardown:
                            TeardownAsync(callback, e).ContinueWith(checkForException, TaskContinuationOptions.ExecuteSynchronously);
                            break;

                        // The methods handled here match the list the OPTIONS answer advertises in
                        // its Public header.
                        case RtspMethodTypes.Option:
                            OptionAsync(callback, e).ContinueWith(checkForException, TaskContinuationOptions.ExecuteSynchronously);
                            break;

                        case RtspMethodTypes.GetParameter:
                            GetParameterAsync(callback, e).ContinueWith(checkForException, TaskContinuationOptions.ExecuteSynchronously);
                            break;

                        default:
                            // Any other RTSP method, such as ANNOUNCE or RECORD, gets
                            // NotImplemented straight away.
                            SendResponse(callback, e, RtspResponseStatusCodes.NotImplemented);
                            break;
                    }

                }
                else if (e.Message is RtspInterleaved interleaved)
                {
                    // Interleaved frames are binary data sent on the RTSP connection; the adapter
                    // does not use them and only releases them.
                    interleaved.Release();
                }
                else
                {
                    // Any other message, such as a response from the client, is answered with
                    // BadRequest when there is a callback to answer with.
                    if (callback != null)
                        SendResponse(callback, e, RtspResponseStatusCodes.BadRequest);
                }
            }
            catch (Exception x)
            {
                // Logged as a warning with the request line only, since the message may be partly
                // unusable.
                Logger.TraceWarning(x, "Internal server error on message {0}...",e.Message.FirstLine);
                SendResponse(callback, e, RtspResponseStatusCodes.InternalServerError);
            }
        }

        /// <summary>
        /// Answers DESCRIBE with the stream's SDP, a redirect to another gateway, or an error
        /// status.
        /// </summary>
        private async Task DescribeAsync(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            var request = (RtspRequest) receivedEventArgs.Message;
            var rtspServerUri = new RtspServerUri(request.Url);

            Guid userId;
            // With authentication on, the user must be named in the Authorization header and known
            // to the agent; an unknown name gets Forbidden just as a missing header does.
            if (m_rtspServer.IsAuthenticationEnabled)
            {
                var authorization = request.Header.GetHeaderField("Authorization") as RtspHeaderAuthorization;
                if (authorization == null)
                {
                    Logger.Debug?.Trace("No user supplied. Access is refused.");
                    SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.Forbidden);
                    return;
                }

                if (!m_streamingAgent.GetUserId(authorization.Username, out userId))
                {
                    SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.Forbidden);
                    return;
                }
            }
            else
            {
                // With authentication off, every request runs as the administrator id.
                userId = Guids.Administrator;
            }

            try
            {
                //Verify if we should redirect to an other Media Gateway
                if (!rtspServerUri.Redirected)
                {
                    var connectionLocalEndPoint = receivedEventArgs.Connection.LocalEndPoint;
                    if (connectionLocalEndPoint == null)
                    {
                        return;
                    }
                    // The agent chooses the serving gateway from the camera, the address family of
                    // the connection's local end point, the protocol and the stream usage.
                    var redirectionEndPoints = await m_streamingAgent.IsRedirectionRequiredAsync(rtspServerUri.Camera, connectionLocalEndPoint.Address.AddressFamily, CommunicationProtocol.Rtsp, rtspServerUri.StreamUsage);

                    // Only the first end point on the RTSP port is used; First throws if the list
                    // is empty, and that exception goes to the catch below.
                    var outputAddress = redirectionEndPoints.GetEndPoints(redirectionEndPoints.RtspPort).First().ToString();
                    // Equal authorities mean this gateway is the chosen one and the describe goes
                    // on here.
                    if (!Equals(rtspServerUri.Authority, outputAddress))
                    {
                        //We should redirect the current request to an other Media Gateway
                        var uri = GetRedirectedUri(rtspServerUri, outputAddress);

                        // Found plus a Location header tells the client to repeat the request at
                        // the other gateway's URI.
                        var redirectResponse = new RtspResponse() { Status = RtspResponseStatusCodes.Found };
                        redirectResponse.Header.AddHeaderField(new RtspHeaderField("Location", uri));
                        await SendResponse(callback, receivedEventArgs, redirectResponse);
                        return;
                    }
                }

                // A null description means no video is available for the request, answered below
                // with NoVideoSequenceAvailable instead of an error.
                var sd = await m_streamingAgent.DescribeAsync(new StreamRequest(rtspServerUri, userId));

                RtspStandardResponse response;

                if (sd != null)
                {
                    // The SDP goes through SanitizeTransportAndControl with the request URI before
                    // it becomes the application/sdp body.
                    var sanitizedSessionDescriptor = sd.SanitizeTransportAndControl(rtspServerUri.ToString());
                    response = new RtspStandardResponse() { Status = RtspResponseStatusCodes.OK };
                    response.SetBody("application/sdp", sanitizedSessionDescriptor);
                }
                else
                {
                    response = new RtspStandardResponse() { Status = RtspResponseStatusCodes.NoVideoSequenceAvailable };
                    response.SetBody("text/plain", "NoVideoSequenceAvailable");
                }
                await SendResponse(callback, receivedEventArgs, response);

                // The full request and response are only formatted when debug logging is on.
                Logger.Debug?.Trace(new TraceEntry("Describe request for stream {0}...", rtspServerUri)
                    .SetDetailedMessage("Request:\r\n{0}\r\n\r\nResponse:\r\n{1}", request, response));
            }
            catch (Exception x)
            {
                // Known failures become status codes; others are rethrown and reach the
                // continuation in RtspServer_MessageReceived.
                HandleErrorResponse(callback, receivedEventArgs, x);
            }
        }

        /// <summary>
        /// Answers SETUP by having the agent set up the stream for this session and returning the
        /// transport the agent chose.
        /// </summary>
        private async Task SetupAsync(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            var request = (RtspSetupRequest) receivedEventArgs.Message;

            // A hard cast: an Authorization field of another type throws here, outside any try,
            // and faults the task, which the continuation answers with InternalServerError.
            var authorization = (RtspHeaderAuthorization) request.Header.GetHeaderField("Authorization");
            Guid userId;
            if (m_rtspServer.IsAuthenticationEnabled)
            {
                if (authorization == null)
                {
                    Logger.Debug?.Trace("No user supplied. Access is refused.");
                    SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.Forbidden);
                    return;
                }

                if (!m_streamingAgent.GetUserId(authorization.Username, out userId))
                {
                    SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.Forbidden);
                    return;
                }
            }
            else
            {
                userId = Guids.Administrator;
            }

            // A malformed URL throws UriFormatException while parsing, which is answered as
            // BadRequest instead of an internal error.
            RtspServerUri requestedUri;
            try
            {
                requestedUri = new RtspServerUri(request.Url);
            }
            catch (UriFormatException)
            {
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.BadRequest);
                return;
            }

            // A missing Transport header and an invalid one both give BadRequest, but only the
            // invalid case adds a text body.
            var transport = request.Header.GetHeaderField("Transport") as RtspHeaderTransport;
            if (transport == null)
            {
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.BadRequest);
                return;
            }
            if (!transport.IsValid)
            {
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.BadRequest, "Invalid or missing transport header");
                return;
            }

            try
            {
                //Create corresponding streamwriter for Rtsp Server adapter
                var streamWriterFactory = new RtspStreamWriterFactory(m_gatewayRole, m_streamingAgent.Configuration, request, callback);

                //Launch streaming process
                var rtspHeaderTransport = await m_streamingAgent.SetupAsync(streamWriterFactory, new StringId<SessionId>(request.Header.Session), new StreamRequest(requestedUri, userId));

                // The status stays at the RtspResponse default, and the body carries no fields
                // beyond the agent's transport header.
                var response = new RtspResponse();

                response.Header.AddHeaderField(rtspHeaderTransport);

                await SendResponse(callback, receivedEventArgs, response);
            }
            catch (Exception x)
            {
                HandleErrorResponse(callback, receivedEventArgs, x);
            }
        }

        /// <summary>
        /// Answers PLAY: live streams start at "now", playback either resumes a paused session or
        /// plays a requested range.
        /// </summary>
        private async Task PlayAsync(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            var playRequest = (RtspRequest) receivedEventArgs.Message;
            var response = new RtspResponse();
            // The user id is Guid.Empty here: unlike DESCRIBE and SETUP, PLAY reads no
            // Authorization header.
            var streamRequest = new StreamRequest(new RtspServerUri(playRequest.Url), Guid.Empty);

            RtspHeaderRange requestedRange = null;
            // Range is read only for playback; a live request ignores any Range the client sends.
            if (streamRequest.IsPlaybackRequest)
            {
                requestedRange = playRequest.Header.GetHeaderField("Range") as RtspHeaderRange;
                if (requestedRange != null)
                {
                    // An invalid Range gets BadRequest before the agent is called.
                    if (!requestedRange.IsValid)
                    {
                        await SendResponse(callback, receivedEventArgs, new RtspResponse {Status = RtspResponseStatusCodes.BadRequest});
                        return;
                    }

                    // Open ends are filled in: a relative stop of zero or less becomes start plus
                    // RelativeSequenceLength seconds, so start 10 s with a length of 30 asks for
                    // 10-40 s; an absolute stop not after the start becomes DateTime.MaxValue,
                    // playing on with no end.
                    streamRequest = new StreamRequest(streamRequest, requestedRange.IsRelative 
                        ? new StreamRequestTime(requestedRange.RelativeTimeStart,requestedRange.RelativeTimeStop <= TimeSpan.Zero ? requestedRange.RelativeTimeStart + TimeSpan.FromSeconds(m_streamingAgent.Configuration.RelativeSequenceLength) : requestedRange.RelativeTimeStop) 
                        : new StreamRequestTime(requestedRange.AbsoluteTimeStart, requestedRange.AbsoluteTimeStop <= requestedRange.AbsoluteTimeStart ? DateTime.MaxValue : requestedRange.AbsoluteTimeStop));
                }
            }
            // ForcePlay is set on every PLAY, with or without a range.
            streamRequest.ForcePlay = true;
            try
            {
                StreamRequestResponse playResponse;
                
                // Playback with no Range is a client resuming after PAUSE, so the session
                // continues from where it stopped instead of starting a new range.
                if (streamRequest.IsPlaybackRequest && streamRequest.Range == null)
                {
                    //This is du to an pause/play action on client side because they want to resume.
                    playResponse = await m_streamingAgent.ResumeAsync(new StringId<SessionId>(playRequest.Header.Session));
                    // A null agent answer is made into an exception so it follows the same error
                    // path as any other failure.
                    if (playResponse == null)
                    {
                        throw new Exception("Null response on Resume");
                    }
                }
                else
                {
                    playResponse = await m_streamingAgent.PlayAsync(new StringId<SessionId>(playRequest.Header.Session), streamRequest);
                    if (playResponse == null)
                    {
                        throw new Exception("Null response on play");
                    }
                }

                // With no video, a request exception carried in the answer is mapped like a thrown
                // one; without one the client gets NoVideoSequenceAvailable.
                if (!playResponse.IsVideoAvailable)
                {
                    if (playResponse.VideoRequestException != null)
                    {
                        HandleErrorResponse(callback, receivedEventArgs, playResponse.VideoRequestException);
                        return;
                    }
                    await SendResponse(callback, receivedEventArgs, new RtspResponse {Status = RtspResponseStatusCodes.NoVideoSequenceAvailable});
                    return;
                }

                // Scale and Speed are echoed back with their value forced to 1.0, so the response
                // always reports normal rate whatever rate was asked for.
                var scaleField = playRequest.Header.GetHeaderField("Scale");
                if (scaleField != null)
                {
                    scaleField.Value = "1.0";
                    response.Header.AddHeaderField(scaleField);
                }

                var speedHeaderField = playRequest.Header.GetHeaderField("Speed");
                if (speedHeaderField != null)
                {
                    speedHeaderField.Value = "1.0";
                    response.Header.AddHeaderField(speedHeaderField);
                }

                if (!streamRequest.IsPlaybackRequest)
                {
                    // A live stream is reported as open-ended from the present.
                    response.Header.AddHeaderField(new RtspHeaderField("Range", "npt=now-"));
                }
                else
                {
                    // If the request is on a provided range, we also provide a header in the response
                    if (requestedRange != null)
                    {
                        // Only relative ranges produce a Range header; ToRtspHeaderRange returns
                        // null for absolute ones, and then none is added.
                        var rangeHeader = ToRtspHeaderRange(streamRequest.Range);
                        if (rangeHeader != null)
                            response.Header.AddHeaderField(rangeHeader);
                    }
                }

                // RTP-Info is built by the agent's answer from the request URL, so it names the
                // same URL the client used.
                response.Header.AddHeaderField(new RtspHeaderField("RTP-Info", playResponse.RtpInfo.ToString(playRequest.Url.ToString())));
                await SendResponse(callback, receivedEventArgs, response);

                Logger.Debug?.Trace(new TraceEntry("Play request was answered...")
                    .SetDetailedMessage("Play request:\r\n{0}\r\n\r\nResponse:\r\n{1}", playRequest.RawMessage, response));
            }
            catch (Exception x)
            {
                HandleErrorResponse(callback, receivedEventArgs, x);
            }
        }

        /// <summary>
        /// Formats a relative range as whole seconds, truncated: start 10.7 s and stop 40.2 s give
        /// "npt=10-40", and a stop under one second drops the end, giving "npt=10".
        /// </summary>
        private RtspHeaderField ToRtspHeaderRange(StreamRequestTime streamRequestTime)
        {
            if (streamRequestTime.IsRelative)
            {
                return (int)streamRequestTime.RelativeStop.TotalSeconds == 0
                    ? new RtspHeaderField("Range", $"npt={(int)streamRequestTime.RelativeStart.TotalSeconds}")
                    : new RtspHeaderField("Range", $"npt={(int)streamRequestTime.RelativeStart.TotalSeconds}-{(int)streamRequestTime.RelativeStop.TotalSeconds}");
            }
            // Absolute ranges produce no header.
            return null;
        }

        /// <summary>
        /// Answers PAUSE; OK is sent only after the agent has paused the session, and a later PLAY
        /// with no Range resumes it.
        /// </summary>
        private async Task PauseAsync(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            var request = (RtspRequest) receivedEventArgs.Message;
            var response = new RtspResponse {Status = RtspResponseStatusCodes.OK};

            try
            {
                await m_streamingAgent.PauseAsync(new StringId<SessionId>(request.Header.Session));
                await SendResponse(callback, receivedEventArgs, response);
            }
            catch (Exception x)
            {
                HandleErrorResponse(callback, receivedEventArgs, x);
            }
        }

        /// <summary>
        /// OPTIONS needs no session or user and always answers OK with the supported methods.
        /// </summary>
        private async Task OptionAsync(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            var response = new RtspResponse {Status = RtspResponseStatusCodes.OK};
            response.Header.AddHeaderField(new RtspHeaderField("Public", "DESCRIBE, SETUP, TEARDOWN, PLAY, PAUSE, GET_PARAMETER"));
            await SendResponse(callback, receivedEventArgs, response);
        }

        /// <summary>
        /// GET_PARAMETER is answered OK with a fixed "Ok" body whatever parameters are named, and
        /// the agent is not called.
        /// </summary>
        private async Task GetParameterAsync(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            var response = new RtspResponse {Status = RtspResponseStatusCodes.OK};
            response.SetBody("text/plain", "Ok");
            await SendResponse(callback, receivedEventArgs, response);
        }

        /// <summary>
        /// Answers TEARDOWN; unlike the other handlers, every failure is caught here and turned
        /// into a status, so a response is always attempted.
        /// </summary>
        private async Task TeardownAsync(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            var request = (RtspRequest)receivedEventArgs.Message;
            var response = new RtspResponse { Status = RtspResponseStatusCodes.OK };

            try
            {
                // The session id comes from the request header; the agent ends the streaming for
                // that session.
                await m_streamingAgent.TeardownAsync(new StringId<SessionId>(request.Header.Session));
            }
            catch (SessionNotFoundException x)
            {
                Logger.TraceWarning(x, "Exception on teardown...");
                // An unknown session is reported as SessionNotFound, not as a server error.
                response.Status = RtspResponseStatusCodes.SessionNotFound;
            }
            catch (Exception x)
            {
                Logger.TraceWarning(x, "Exception on teardown...");
                response.Status = RtspResponseStatusCodes.InternalServerError;
            }

            await SendResponse(callback, receivedEventArgs, response);
      
        }

        /// <summary>
        /// Sends a full response object using the callback's Begin/End pair, wrapped by
        /// Task.Factory.FromAsync so it can be awaited.
        /// </summary>
        private async Task SendResponse(IRtspServerCallback callback, RtspMessageReceivedEventArgs rtspargs, RtspResponse response)
        {
            try
            {
                var detailedMessage = response.ToString();
                Logger.Info?.Trace(new TraceEntry($"Response: {response.FirstLine}")
                    .SetDetailedMessage(detailedMessage));
                await Task.Factory.FromAsync(callback.BeginSendResponse(rtspargs, response, null, null),
                    ar => { callback.EndSendResponse(rtspargs, ar); });
            }
            catch (Exception x)
            {
                // A disposed object deep in the failure means the connection is already gone, so
                // it is logged at debug level; any other failure is an error.
                LogSeverity severity = x.GetDeepestException() is ObjectDisposedException
                    ? LogSeverity.Debug
                    : LogSeverity.Error;
                Logger.Trace(severity, new TraceEntry(x, "Exception on SendResponse..."));
                // After a failed send the connection is dropped, so the client does not wait for
                // an answer that will not come.
                callback?.DropConnection(rtspargs);
            }
        }

        /// <summary>
        /// Sends a bare status, or one with a text/plain body, without waiting for the send to
        /// finish.
        /// </summary>
        private void SendResponse(IRtspServerCallback callback, RtspMessageReceivedEventArgs rtspargs, RtspResponseStatusCodes status, string bodyMessage = "")
        {
            try
            {
                Logger.Info?.Trace(new TraceEntry($"Response: {status}...")
                    .SetDetailedMessage($"Body: {(string.IsNullOrEmpty(bodyMessage) ? "<Empty>" : bodyMessage)}"));

                // An empty or null body lets the callback build the response from the status
                // alone.
                if (string.IsNullOrEmpty(bodyMessage))
                {
                    callback.SendResponse(rtspargs, status);
                }
                else
                {
                    var response = new RtspResponse { Status = status };
                    response.SetBody("text/plain", bodyMessage);

                    callback.SendResponse(rtspargs, response);
                }
            }
            catch (Exception x)
            {
                // As in the async overload, a failed send drops the client connection.
                Logger.TraceError(x, "Exception on SendResponse...");
                callback?.DropConnection(rtspargs);
            }
        }

        //Implements IPasswordProvider
        public bool GetPassword(string username, out string password)
        {
            // Passwords come from the streaming agent; the return value tells whether the user was
            // found.
            return m_streamingAgent.GetUserPassword(username, out password);
        }

        /// <summary>
        /// Maps known failures to RTSP status codes; anything unmatched is logged and rethrown.
        /// </summary>
        private void HandleErrorResponse(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs, Exception x)
        {
            // Wrapped exceptions, such as an AggregateException from an awaited task, are
            // unwrapped so the checks below see the real cause.
            x = x.GetDeepestException();
            // Licence, privilege, blocked-stream and encryption failures are all reported to the
            // client as Forbidden.
            if (x is LicenseDeniedException
                || x is InsufficientPrivilegeException
                || x is StreamBlockedException || x is EncryptionException)
            {
                Logger.Info?.Trace(new TraceEntry("Unauthorized, {0}...", x.GetType().Name).SetDetailedMessage($"{receivedEventArgs.Message}"));
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.Forbidden);
                return;
            }
            // A MissingRangeException gives BadRequest, the same status an invalid Range header
            // gets in PlayAsync.
            if (x is MissingRangeException)
            {
                Logger.Info?.Trace(new TraceEntry("Bad request, {0}...", x.Message).SetDetailedMessage($"{receivedEventArgs.Message}"));
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.BadRequest);
                return;
            }
            // UnsupportedTransport tells the client to try SETUP with another transport.
            if (x is InvalidTransportException)
            {
                Logger.Info?.Trace(new TraceEntry("Unsupported transport, {0}...", x.Message).SetDetailedMessage($"{receivedEventArgs.Message}"));
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.UnsupportedTransport);
                return;
            }
            if (x is SessionNotFoundException)
            {
                Logger.Info?.Trace(new TraceEntry("Session not found, {0}...", x.Message).SetDetailedMessage($"{receivedEventArgs.Message}"));
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.SessionNotFound);
                return;
            }
            if (x is CameraNotFoundException)
            {
                Logger.Info?.Trace(new TraceEntry("Camera not found, {0}...", x.Message).SetDetailedMessage($"{receivedEventArgs.Message}"));
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.CameraNotFound);
                return;
            }
            // Only two player states are mapped; any other state falls through to the timeout
            // check and then to the rethrow.
            if (x is UnhandledPlayerStateException)
            {
                var unhandledPlayerStateException = (UnhandledPlayerStateException)x;
                Logger.Info?.Trace(new TraceEntry("Player was not able to play, state was {0}...", unhandledPlayerStateException.PlayerState).SetDetailedMessage($"{receivedEventArgs.Message}"));

                // An encryption failure is reported as Forbidden with the state name as body,
                // matching how EncryptionException is treated above.
                if (unhandledPlayerStateException.PlayerState == PlayerState.EncryptionFailed)
                {
                    SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.Forbidden, unhandledPlayerStateException.PlayerState.ToString());
                    return;
                }
                // States for which IsPlaybackImpossible(true) holds are reported as no available
                // video, with the state name as body.
                if (unhandledPlayerStateException.PlayerState.IsPlaybackImpossible(true))
                {
                    SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.NoVideoSequenceAvailable, unhandledPlayerStateException.PlayerState.ToString());
                    return;
                }
            }
            // Timeouts are logged as warnings with the exception attached and answered with
            // RequestTimeout.
            if (x is TimeoutException)
            {
                Logger.TraceWarning(new TraceEntry("Timeout: {0}...", x.Message) {Exception = x }.SetDetailedMessage($"{receivedEventArgs.Message}"));
                SendResponse(callback, receivedEventArgs, RtspResponseStatusCodes.RequestTimeout);
                return;
            }

            Logger.TraceWarning(x, "Unexpected exception.");
            // ExceptionDispatchInfo rethrows with the original stack trace; the exception faults
            // the handler's task, and its continuation answers InternalServerError.
            ExceptionDispatchInfo.Capture(x).Throw();
        }

        /// <summary>
        /// Builds the URI given in the Location header: the authority is replaced with the chosen
        /// gateway and redirected=true is set in the query, which stops the target from redirecting
        /// again.
        /// </summary>
        private string GetRedirectedUri(RtspServerUri request, string newServer)
        {
            // The authority is swapped by text replacement on the whole URI string, for example
            // host A becomes host B with path and query kept.
            var builder = new UriBuilder(request.ToString().Replace(request.Authority, newServer));
            // Existing query parameters are parsed and kept; setting the key, not appending,
            // leaves a single redirected entry even if one was already there.
            var query = HttpUtility.ParseQueryString(builder.Query);
            query["redirected"] = "true";
            builder.Query = query.ToString();
            return builder.ToString();
        }
    }
}
