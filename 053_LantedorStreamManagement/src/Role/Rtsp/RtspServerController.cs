using Lantedor.Diagnostics.Logging;
using Lantedor.Net;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Message.Authentication;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.Net.Streaming.Sdp.Media;
using Lantedor.Sentinel.Common.Config.Define;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Common;
using Lantedor.StreamManagement.Configuration;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.Extensions;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.Diagnostics;
using Lantedor.StreamManagement.Role.EventArgs;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.Threading;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common;
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace Lantedor.StreamManagement.Role.Rtsp
{
    /// <summary>
    /// Holds the RtspServer, the worker thread that serializes request handling, the map of
    /// stream-owner connections and the in-flight ANNOUNCE counter. Request handlers run on the
    /// worker thread once OnMessageReceived queues them; the Send*Response methods are called later
    /// by whoever handled the raised event.
    /// </summary>
    internal class RtspServerController : IRtspServerController
    {
        #region Events

        /// <summary>
        /// Occurs when a stream owner connects to the RTSP server
        /// </summary>
        public event EventHandler<StreamAnnouncementEventArgs> AnnouncedReceived;

        /// <summary>
        /// Occurs when configuration changes
        /// </summary>
        public event EventHandler ConfigurationReceived;

        /// <summary>
        /// Occurs when a description has been requested for a stream. (RTSP DESCRIBE)
        /// </summary>
        public event EventHandler<RouteRequestEventArgs> DescriptionRequested;

        /// <summary>
        /// Occurs when secure parameters are requested. (RTSP GET_PARAMETER)
        /// </summary>
        public event EventHandler<RouteRequestEventArgs> GetParameterRequested;

        /// <summary>
        /// Occurs when a route has been requested for a stream. (RTSP SETUP)
        /// </summary>
        public event EventHandler<RouteRequestEventArgs> SetupRequested;

        /// <summary>
        /// Occurs when a consumer request a connection with an already connected archiver.
        /// </summary>
        public event EventHandler<StreamOwnerReconnectedEventArgs> StreamOwnerSourcesInvalidated;

        #endregion Events

        #region Properties

        /// <summary>
        /// Gets the name of the component.
        /// </summary>
        /// <value>
        /// The name of the component.
        /// </value>
        public string ComponentName => "RTSP Server";

        /// <summary>
        /// Gets a value indicating whether this instance is listening for connections.
        /// </summary>
        public bool IsListening
        {
            // Set true only at the end of a successful StartListen and set false at the start of
            // StopListen; Status reads it to decide whether to print Port and Secure.
            get; private set;
        }

        /// <summary>
        /// Gets or sets the logger.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Gets the port.
        /// </summary>
        public int Port { get; private set; }

        /// <summary>
        /// Gets a value indicating if connection must be done through HTTPS.
        /// </summary>
        public bool Secure { get; private set; }

        #endregion Properties

        /// <summary>
        /// streamAnnounceEnabled gates OnAnnounce for the lifetime of the instance, and certificate
        /// is kept so every RtspServer created by StartListen receives it together with the secure
        /// flag.
        /// </summary>
        public RtspServerController(bool streamAnnounceEnabled, string certificate)
        {
            this.m_streamAnnounceEnabled = streamAnnounceEnabled;
            m_certificate = certificate;

            Logger = GlobalLogManager.CreateInstanceLogger(this);
            // Port starts at -1 and StopListen puts it back to -1, so -1 marks a controller that
            // is not listening.
            Port = -1;
            IsListening = false;
            // Counters are opened once here and closed only by ReleasePerformanceCounters during
            // Dispose, so they survive any number of StartListen/StopListen cycles and keep
            // accumulating across them.
            m_counters = new RtspPerformanceCounters();
            m_counters.Open(RtspPerformanceCounters.Type.Local);
            // The health component carries ComponentName; StartListen and StopListen clear it and
            // then add one success or error diagnostic each time they run.
            m_healthComponent = new HealthComponent(ComponentName);
        }

        #region Methods

        #region Public / Internal Methods

        public void Dispose()
        {
            // Standard dispose pattern: managed teardown happens here, and the finalizer is
            // suppressed because the object is already cleaned up.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // m_isDisposed makes repeated calls do nothing. Stopping the listener and disposing
            // the logger and health component happen only when disposing is true, while the
            // performance counters are released on either path.
            if (!m_isDisposed)
            {
                if (disposing)
                {
                    StopListen();
                    Logger.Dispose();
                    m_healthComponent.Dispose();
                }

                // When disposing, this runs after StopListen has already disposed the server and
                // the worker thread, so the counters are closed last.
                ReleasePerformanceCounters();

                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Handler for the incoming RTSP ANNOUNCE message.
        /// </summary>
        /// <param name="context"></param>
        private void OnAnnounce(RtspRequestContext context)
        {
            RtspRequest request = context.Request;

            // OnMessageReceived already counted this ANNOUNCE as in flight, so each early return
            // in this method must decrement the counter exactly once. A disabled controller sends
            // no response at all on this path.
            if (!m_streamAnnounceEnabled)
            {
                DecrementConcurrentAnnounceCount();
                Logger.TraceInformation("Announce is disabled. Ignoring request.");
                context.AddTrace("Announce is disabled. Ignoring request.");
                return;
            }

            try
            {
                Logger.TraceDebug("OnAnnounce: in");
                context.AddTrace("ANNOUNCE received.");

                Guid requestingAgentGuid;
                Guid originServerGuid;
                IPEndPoint agentEndpoint;
                // Parses the agent guid, its endpoint, the origin server guid and the SDP; a parse
                // failure throws and is answered by the catch block with a status derived from the
                // exception.
                RtspRequestValidator.ExtractAnnounceRequest(request, out requestingAgentGuid, out agentEndpoint, out originServerGuid, out var sessionDescriptor);
                Logger.TraceRtspInformation(
                    request,
                    "Request {0} - Received announce request from {1} (Agent: {2}).",
                    request.Header.CSeq,
                    context.EndPoint,
                    requestingAgentGuid);

                // Recognized a new connection, drop the stored one and use the new one.
                CheckIfNewConnection(requestingAgentGuid, context.RequestArgs.Connection);

                // An SDP without media lines is acknowledged with OK and the announce ends here.
                // No event is raised, so no later SendAnnounceResponse will release the slot,
                // which is why the decrement comes before the reply.
                if (sessionDescriptor.Media.Count == 0)
                {
                    DecrementConcurrentAnnounceCount();
                    RtspResponse responseEmptySdp = new RtspResponse() { Status = RtspResponseStatusCodes.OK };
                    responseEmptySdp.SetDebugContext(context.RequestArgs.GetDebugContext());
                    Logger.TraceInformation("Announcement SDP contains no stream definition.");
                    context.Callback.BeginSendResponse(context.RequestArgs, responseEmptySdp, OnResponseSent, context);
                    return;
                }

                // Owner type resolution order: an integer X-OwnerType SDP attribute wins and is
                // cast directly to StreamProviderType. Otherwise a User-Agent application name of
                // AuxiliaryArchiverStreamProvider or EnhancedFederationStreamProvider
                // (case-insensitive) selects that type, and anything else keeps Archiver. Example:
                // an attribute value "abc" fails int.TryParse, so the User-Agent decides.
                StreamProviderType ownerType = StreamProviderType.Archiver;

                if (sessionDescriptor.Attributes.TryGetValue("X-OwnerType", out var rawOwnerType) && rawOwnerType != null && int.TryParse(rawOwnerType, out var parsedOwnerType))
                {
                    ownerType = (StreamProviderType)parsedOwnerType;
                }
                else
                {
                    RtspHeaderUserAgent rtspUserAgent = request.Header.GetHeaderField("User-Agent") as RtspHeaderUserAgent;
                    if (rtspUserAgent != null)
                    {
                        if ("AuxiliaryArchiverStreamProvider".Equals(rtspUserAgent.ApplicationName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            ownerType = StreamProviderType.AuxiliaryArchiver;
                        }
                        else if ("EnhancedFederationStreamProvider".Equals(rtspUserAgent.ApplicationName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            ownerType = StreamProviderType.EnhancedFederationStreamProvider;
                        }
                    }
                }

                int fedHops = 0;
                // X-FedHops is optional. A missing attribute leaves 0, and an unparsable value
                // also yields 0 because int.TryParse writes 0 to its out argument on failure.
                if (sessionDescriptor.Attributes.TryGetValue("X-FedHops", out string fedHopsAttribute))
                {
                    int.TryParse(fedHopsAttribute, out fedHops);
                }

                // The fourth argument is true for every announce, and the version is the client
                // version read from the request header.
                StreamOwnerInfo ownerInfo = new StreamOwnerInfo(
                    requestingAgentGuid,
                    ownerType,
                    fedHops,
                    true,
                    context.Request.Header.ClientVersion);

                // The owner's RTSP port comes from the endpoint returned by
                // ExtractAnnounceRequest, not from the TCP peer in context.EndPoint; GspotUri is
                // always left empty here.
                StreamOwner streamOwner = new StreamOwner
                {
                    Id = requestingAgentGuid,
                    RtspPort = agentEndpoint.Port,
                    LantedorServer = originServerGuid,
                    GspotUri = ""
                };

                // Stays an empty string, never null, when the request has no X-SecurityToken
                // header or the header object is of another type, because the pattern match then
                // fails.
                string securityToken = "";
                if (request.Header.GetHeaderField("X-SecurityToken") is RtspHeaderSecurityToken tokenHeader)
                {
                    securityToken = tokenHeader.ValueDecoded;
                }

                // Notify the owner is connected
                this.RaiseStreamAnnounced(streamOwner, ownerInfo, sessionDescriptor, securityToken, context);
            }
            catch (Exception e)
            {
                // Any failure, including one thrown by an event subscriber inside
                // RaiseStreamAnnounced, releases the slot and replies with a status mapped from
                // the exception, with the exception text as a plain-text body.
                Logger.TraceError(e, "Exception handling Announce request. Request={0}", request);
                DecrementConcurrentAnnounceCount();

                RtspResponseStatusCodes errorCode = RtspRequestValidator.GetErrorCodeFromException(e);
                RtspResponse response = new RtspResponse() { Status = errorCode };
                response.SetDebugContext(context.RequestArgs.GetDebugContext());
                response.SetBody("text/plain", e.ToString());
                context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
            }

            Logger.TraceDebug("OnAnnounce: out");
        }

        /// <summary>
        /// Maps each stream owner guid to the RTSP connection that carried its latest ANNOUNCE.
        /// OnAnnounce updates it on the worker thread, and close handlers queue their removal onto
        /// the same worker thread, so every access happens on that one thread.
        /// </summary>
        private readonly Dictionary<Guid, RtspConnection> m_activeArchiverRtspConnections = new Dictionary<Guid, RtspConnection>(FairGuidComparer.Default);

        /// <summary>
        /// Does nothing when this exact connection object is already mapped for the owner.
        /// Otherwise it records the new connection and hooks its Closed event once, so repeated
        /// ANNOUNCEs on one connection add no extra handlers.
        /// </summary>
        private void CheckIfNewConnection(Guid streamOwnerGuid, RtspConnection connection)
        {
            // When the owner is unknown, TryGetValue leaves knownConnection null; that null
            // selects the "first ANNOUNCE" log line instead of the replacement one.
            if (!m_activeArchiverRtspConnections.TryGetValue(streamOwnerGuid, out var knownConnection) || !ReferenceEquals(knownConnection, connection))
            {
                if (knownConnection == null)
                {
                    Logger.TraceInformation($"Got first ANNOUNCE from new connection of owner {streamOwnerGuid}");
                }
                else
                {
                    Logger.TraceInformation($"Replacing known connection to owner {streamOwnerGuid}");
                }

                m_activeArchiverRtspConnections[streamOwnerGuid] = connection;
                // The variable is declared before it is assigned so the lambda can refer to itself
                // and unsubscribe, which makes each hook fire at most once.
                EventHandler<EventArgs<Exception>> closeHandler = null;
                closeHandler = (sender, args) =>
                {
                    connection.Closed -= closeHandler;
                    Logger.TraceInformation(args.Data, $"Connection closed with stream owner {streamOwnerGuid}");
                    // Removal is deferred to the worker thread and happens only if the map still
                    // points at this exact connection. Example: owner A announces on c1 and then
                    // on c2; when c1 closes later, the handler finds c2 mapped and does nothing,
                    // so no invalidation is raised.
                    m_workerThread.QueueWorkItem(() =>
                    {
                        if (m_activeArchiverRtspConnections.TryGetValue(streamOwnerGuid, out var mappedConnection) && ReferenceEquals(mappedConnection, connection))
                        {
                            m_activeArchiverRtspConnections.Remove(streamOwnerGuid);

                            // Raised on the worker thread with the owner guid after the owner's
                            // mapped connection has closed and been removed from the map.
                            StreamOwnerSourcesInvalidated.Raise(this, new StreamOwnerReconnectedEventArgs(streamOwnerGuid));
                        }
                    });
                };

                connection.Closed += closeHandler;
            }
        }

        /// <summary>
        /// Handler for the incoming RTSP DESCRIBE message.
        /// </summary>
        /// <param name="context"></param>
        private void OnDescribe(RtspRequestContext context)
        {
            Logger.TraceDebug("OnDescribe: in");
            RtspRequest request = null;

            try
            {
                // Receive and validate the request
                request = context.Request;
                // For the log text, request?.ReceivedFrom?.Address falls back to IPAddress.None
                // when the sender address is not available.
                Logger.TraceRtspInformation(request, "Request {0} - Stream description from {1}.", request.Header.CSeq, request?.ReceivedFrom?.Address ?? IPAddress.None);
                context.AddTrace("DESCRIBE received.");
                // Validation throws on a bad request, and the catch block turns the exception into
                // the response status.
                RtspRequestValidator.ValidateDescribeRequest(request);

                // Notify the consumer has requested a stream
                if (DescriptionRequested != null)
                {
                    // The event args carry this context, so the subscriber can answer with
                    // SendDescriptionResponse or SendErrorResponse. The event is invoked inside
                    // the try, so an exception thrown by a subscriber also produces an error
                    // response here.
                    RouteRequestEventArgs args = GetRouteRequestFromRtspRequest(context, request);
                    DescriptionRequested(this, args);
                }
                else
                {
                    // With no subscriber, the request is refused at once with ServiceUnavailable
                    // and no body.
                    string traceMessage = $"OnDescribe -> No callback interface specified: Request={request}";
                    Logger.TraceInformation(traceMessage);
                    context.AddTrace(traceMessage);

                    RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.ServiceUnavailable };
                    response.SetDebugContext(context.RequestArgs.GetDebugContext());
                    context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
                }
            }
            catch (Exception e)
            {
                // Failures here are logged as warnings, while the SETUP and GET_PARAMETER handlers
                // log them as errors.
                Logger.TraceWarning("OnDescribe -> Exception when handling request: Request={0}\r\nException={1}", request, e);
                context.AddTrace("Error " + e.Message);

                // Send error response
                RtspResponseStatusCodes errorCode = RtspRequestValidator.GetErrorCodeFromException(e);
                RtspResponse response = new RtspResponse { Status = errorCode };
                response.SetDebugContext(context.RequestArgs.GetDebugContext());
                response.SetBody("text/plain", e.ToString());
                context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
            }

            Logger.TraceDebug("OnDescribe: out");
        }

        /// <summary>
        /// Handler for the incoming RTSP GET_PARAMETER message.
        /// </summary>
        /// <param name="context"></param>
        private void OnGetParameter(RtspRequestContext context)
        {
            Logger.TraceDebug("OnGetParameter: in");
            RtspRequest request = null;

            try
            {
                // Receive and validate the request
                request = context.Request;
                Logger.TraceRtspInformation(request, "Request {0} - GetParameter request received.", request.Header.CSeq);
                // Unlike DESCRIBE validation, this returns a bool and hands the exception back
                // through the out parameter; the else branch maps that exception to the status and
                // replies without a body.
                if (RtspRequestValidator.IsGetParameterRequestValid(request, out Exception e))
                {
                    // Notify the consumer has requested a stream
                    Logger.TraceDebug("OnGetParameter -> GetParameter requested: Request={0}", request);

                    if (GetParameterRequested != null)
                    {
                        // Same contract as DESCRIBE: the subscriber answers through
                        // SendGetParameterResponse or SendErrorResponse using args.Context.
                        RouteRequestEventArgs args = GetRouteRequestFromRtspRequest(context, request);
                        GetParameterRequested(this, args);
                    }
                    else
                    {
                        RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.ServiceUnavailable };
                        response.SetDebugContext(context.RequestArgs.GetDebugContext());
                        string traceMessage = $"OnGetParameter -> No callback interface specified: Request={request}";
                        Logger.TraceInformation(traceMessage);
                        context.AddTrace(traceMessage);

                        context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
                    }
                }
                else
                {
                    // Send error response
                    RtspResponseStatusCodes errorCode = RtspRequestValidator.GetErrorCodeFromException(e);
                    RtspResponse response = new RtspResponse { Status = errorCode };
                    response.SetDebugContext(context.RequestArgs.GetDebugContext());
                    // Because of the null-conditional call, the trace is skipped when Logger.Error
                    // is null; the full request text goes into the detailed message.
                    Logger.Error?.Trace(new TraceEntry { Message = $"OnGetParameter -> RTSP request is invalid Error={errorCode} ...", DetailedMessage = request.ToString() });

                    context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
                }
            }
            catch (Exception e)
            {
                // request is still null if reading context.Request threw, which is why
                // request?.ToString() is used here.
                Logger.Error?.Trace(new TraceEntry { Message = "OnGetParameter -> Exception when handling request ...", DetailedMessage = request?.ToString(), Exception = e });

                // Send error response
                RtspResponseStatusCodes errorCode = RtspRequestValidator.GetErrorCodeFromException(e);
                RtspResponse response = new RtspResponse { Status = errorCode };
                response.SetDebugContext(context.RequestArgs.GetDebugContext());
                response.SetBody("text/plain", e.ToString());
                context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
            }

            Logger.TraceDebug("OnGetParameter: out");
        }

        /// <summary>
        /// OnMessageReceived handler.
        /// </summary>
        private void OnMessageReceived(object sender, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            // Runs on the server's event thread. It does only the sender and type checks and the
            // ANNOUNCE admission test, and leaves all real work to the worker thread.
            Logger.TraceDebug("Message received: {0}", receivedEventArgs.Message.FirstLine);

            // Messages from a sender that is not an IRtspServerCallback, and messages that are
            // responses rather than requests, are dropped without any reply.
            if (!(sender is IRtspServerCallback callback))
            {
                return;
            }

            if (!(receivedEventArgs.Message is RtspRequest request))
            {
                return;
            }

            if (request.Method == RtspMethodTypes.ANNOUNCE)
            {
                ApplicationConfiguration config = ApplicationConfiguration.Instance;
                // Admission limit example: with MaxRtspAnnounceConcurrency at 10 and 10 announces
                // already in flight, the 11th gets RequestTimeout at once. It is counted as an
                // announce error, is never queued and is not added to the in-flight count.
                if (m_announceInQueueCounter >= config.MaxRtspAnnounceConcurrency)
                {
                    RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.RequestTimeout };
                    // Answered synchronously with callback.SendResponse on the event thread,
                    // unlike the handlers, which reply through BeginSendResponse.
                    callback.SendResponse(receivedEventArgs, response);
                    m_counters.AnnounceRequestErrorCount.Increment();
                    Logger.TraceDebug("RTSP Announce refused to reduce queue load. {0}/{1} announces.", m_announceInQueueCounter, config.MaxRtspAnnounceConcurrency);
                    return;
                }

                // Counted before queuing, so announces that arrive while this one waits in the
                // queue already see it. Every later path that ends this request has to release the
                // slot once.
                IncrementConcurrentAnnounceCount();
            }

            // Validate request pass through thread because it can contains a validation serialized method
            // and potentially block the event thread until response is sent.
            m_workerThread.QueueWorkItem(HandleRequest, callback, receivedEventArgs);
        }

        /// <summary>
        /// End of an SendResponse callback. (EndSendResponse)
        /// </summary>
        private void OnResponseSent(IAsyncResult ar)
        {
            // AsyncState is the RtspRequestContext that was passed to BeginSendResponse; any other
            // state is ignored. Send failures are only logged and never rethrown from this
            // callback.
            RtspRequestContext context = ar.AsyncState as RtspRequestContext;
            if (context != null)
            {
                try
                {
                    context.Callback.EndSendResponse(context.RequestArgs, ar);
                }
                catch (Exception e)
                {
                    Logger.TraceInformation(e, "Error while sending response: {0}", e.Message);
                }
            }
        }

        /// <summary>
        /// Handler for the incoming RTSP SETUP message.
        /// </summary>
        /// <param name="context"></param>
        private void OnSetup(RtspRequestContext context)
        {
            Logger.TraceDebug("OnSetup: in");
            RtspRequest request = null;

            try
            {
                // Receive and validate the request
                request = context.Request;
                Logger.TraceRtspInformation(request, "Request {0} - Setup request received.", request.Header.CSeq);
                // Same pattern as GET_PARAMETER: validation reports the failure through the out
                // parameter, and that exception picks the status of a body-less error reply.
                if (RtspRequestValidator.IsSetupRequestValid(request, out Exception e))
                {
                    // Notify the consumer has requested a stream
                    Logger.TraceDebug("OnSetup -> Setup requested: Request={0}", request);

                    if (SetupRequested != null)
                    {
                        // The subscriber answers through SendSetupResponse or SendErrorResponse
                        // using the context carried in args.
                        RouteRequestEventArgs args = GetRouteRequestFromRtspRequest(context, request);
                        SetupRequested(this, args);
                    }
                    else
                    {
                        RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.ServiceUnavailable };
                        response.SetDebugContext(context.RequestArgs.GetDebugContext());
                        string traceMessage = $"OnSetup -> No callback interface specified: Request={request}";
                        Logger.TraceInformation(traceMessage);
                        context.AddTrace(traceMessage);

                        context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
                    }
                }
                else
                {
                    // Send error response
                    RtspResponseStatusCodes errorCode = RtspRequestValidator.GetErrorCodeFromException(e);
                    RtspResponse response = new RtspResponse { Status = errorCode };
                    response.SetDebugContext(context.RequestArgs.GetDebugContext());
                    Logger.TraceError("OnSetup -> RTSP request is invalid: Request={0}\r\nError={1}", request, errorCode);

                    context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
                }
            }
            catch (Exception e)
            {
                Logger.TraceError("OnSetup -> Exception when handling request: Request={0}\r\nException={1}", request, e);

                // Send error response
                RtspResponseStatusCodes errorCode = RtspRequestValidator.GetErrorCodeFromException(e);
                RtspResponse response = new RtspResponse { Status = errorCode };
                response.SetDebugContext(context.RequestArgs.GetDebugContext());
                response.SetBody("text/plain", e.ToString());
                context.Callback.BeginSendResponse(context.RequestArgs, response, OnResponseSent, context);
            }

            Logger.TraceDebug("OnSetup: out");
        }

        /// <summary>
        /// Handlers of the worker thread unhandled exception events.
        /// </summary>
        private void OnWorkerThreadUnhandledException(object sender, ExceptionEventArgs eventArgs)
        {
            // Attached in StartListen and detached before the worker is disposed; exceptions that
            // escape queued work items, including handler code run by HandleRequest, are logged
            // here.
            Logger.TraceError(eventArgs.Exception, "Exception in WorkerThread:");
        }

        /// <summary>
        /// Sends an RTSP ANNOUNCE response. (AnnouncementResponse).
        /// </summary>
        /// <param name="multicastAssignations">Multicast assignations</param>
        /// <param name="context">Context</param>
        public void SendAnnounceResponse(ICollection<MulticastAssignation> multicastAssignations, IMediaRouterRequestContext context)
        {
            Logger.TraceDebug("SendAnnounceResponse: in");
            // The in-flight count is decremented first, before the context check, so even a call
            // with a context of another type releases its admission slot.
            DecrementConcurrentAnnounceCount();

            // Validate request
            RtspRequestContext announceContext = context as RtspRequestContext;
            if (announceContext == null)
            {
                Logger.TraceWarning("SendDescriptionResponse -> invalid context provided.");
                return;
            }

            // Send response with source description
            RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.OK };
            response.SetDebugContext(announceContext.RequestArgs.GetDebugContext());

            try
            {
                // Send the assignments
                string xmlResponse = MulticastAssignation.ToXml(multicastAssignations);
                response.SetBody("text/xml", xmlResponse);
            }
            catch (Exception e)
            {
                // Send error response
                RtspResponseStatusCodes errorCode = RtspRequestValidator.GetErrorCodeFromException(e);
                response = new RtspResponse { Status = errorCode };
                response.SetDebugContext(announceContext.RequestArgs.GetDebugContext());
                Logger.TraceWarning("SendAnnounceResponse -> Exception when handling announce response.\r\nException={0}", e);
            }
            finally
            {
                // The reply is compressed only when the incoming ANNOUNCE body was compressed,
                // following the client's choice.
                bool compress = (announceContext.RequestArgs.Message != null && announceContext.RequestArgs.Message.IsBodyCompressed());
                Logger.TracePerformance("SendAnnounceResponse: announce done in {0}ms.", announceContext.ElapsedTime.TotalMilliseconds);
                Logger.TraceRtspInformation(
                    response,
                    "Request {0} - Sending announce response with {1} assigned multicast addresses to {2} (Agent: {3}).",
                    announceContext.Request.Header.CSeq,
                    multicastAssignations.Count,
                    announceContext.EndPoint,
                    announceContext.StreamOwner);
                // Sent from the finally block, so it goes out after a serialization failure too;
                // the announce duration is then recorded from the context's ElapsedTime.
                announceContext.Callback.BeginSendResponse(announceContext.RequestArgs, response, compress, OnResponseSent, announceContext);
                UpdateAnnounceDurationCounter(announceContext.ElapsedTime);
            }

            Logger.TraceDebug("SendAnnounceResponse: out");
        }

        /// <summary>
        /// Sends an RTSP DESCRIBE response. (DescriptionResponse)
        /// </summary>
        /// <param name="sdp">SDP</param>
        /// <param name="context">Context</param>
        public void SendDescriptionResponse(string sdp, IMediaRouterRequestContext context)
        {
            Logger.TraceDebug("SendDescriptionResponse: in");

            // Validate request
            RtspRequestContext descriptionContext = context as RtspRequestContext;
            if (descriptionContext == null)
            {
                Logger.TraceWarning("SendDescriptionResponse => invalid context provided.");
                return;
            }

            // Send response with source description
            RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.OK };
            response.SetDebugContext(descriptionContext.RequestArgs.GetDebugContext());

            // The SDP string is sent as given under application/sdp; its content is not checked
            // here.
            response.SetBody("application/sdp", sdp);
            Logger.TraceRtspInformation(
                response,
                "Request {0} - Sending description response.",
                descriptionContext.Request.Header.CSeq);
            descriptionContext.Callback.BeginSendResponse(descriptionContext.RequestArgs, response, OnResponseSent, descriptionContext);

            // Records the describe duration for successful replies; SendErrorResponse records it
            // for failed describes.
            UpdateDescribeDurationCounter(descriptionContext.ElapsedTime);

            Logger.TraceDebug("SendDescriptionResponse: out");
        }

        /// <summary>
        /// Sends a RTSP error response.
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="errorDescription">Error description</param>
        /// <param name="context">Context</param>
        public void SendErrorResponse(RouteRequestErrorCode errorCode, string errorDescription, IMediaRouterRequestContext context)
        {
            Logger.TraceDebug("SendErrorResponse: in");

            // Validate request
            RtspRequestContext rtspContext = context as RtspRequestContext;
            if (rtspContext == null)
            {
                Logger.TraceWarning("SendErrorResponse => invalid context provided.");
                return;
            }

            RtspResponse response = new RtspResponse();
            response.SetDebugContext(rtspContext.RequestArgs.GetDebugContext());
            // The description goes into an XML body of the form Error with a description
            // attribute; LINQ to XML escapes the attribute text when serializing.
            response.SetBody("text/xml", new XElement("Error", new XAttribute("description", errorDescription)).ToString());

            // Each listed RouteRequestErrorCode maps to one RTSP status, and any other code
            // becomes InternalServerError. Example: OwnerNotFound is answered with
            // FedOriginatorRouteFailure and Timeout with RequestTimeout.
            switch (errorCode)
            {
                case RouteRequestErrorCode.UriNotFound:
                    response.Status = RtspResponseStatusCodes.NotFound;
                    break;
                case RouteRequestErrorCode.OwnerNotFound:
                    response.Status = RtspResponseStatusCodes.FedOriginatorRouteFailure;
                    break;
                case RouteRequestErrorCode.Unauthorized:
                    response.Status = RtspResponseStatusCodes.Unauthorized;
                    break;
                case RouteRequestErrorCode.ServiceUnavailable:
                    response.Status = RtspResponseStatusCodes.ServiceUnavailable;
                    break;
                case RouteRequestErrorCode.RouteUnavailable:
                    response.Status = RtspResponseStatusCodes.FedRouteFailure;
                    break;
                case RouteRequestErrorCode.Timeout:
                    response.Status = RtspResponseStatusCodes.RequestTimeout;
                    break;
                case RouteRequestErrorCode.EncryptedStreamNotSupported:
                    response.Status = RtspResponseStatusCodes.NotImplemented;
                    break;
                case RouteRequestErrorCode.InvalidSecurityToken:
                    response.Status = RtspResponseStatusCodes.LengthRequired;
                    break;
                case RouteRequestErrorCode.RemoteSystemSecure:
                    response.Status = RtspResponseStatusCodes.FedPeerNotSecure;
                    break;
                default:
                    response.Status = RtspResponseStatusCodes.InternalServerError;
                    break;
            }

            RtspRequest request = rtspContext.Request;
            // Per-method bookkeeping for the request being failed. An ANNOUNCE ending here
            // releases its in-flight slot and counts an error and a duration; DESCRIBE records
            // only a duration; GET_PARAMETER and SETUP record an error and a duration; other
            // methods record nothing.
            switch (request.Method)
            {
                case RtspMethodTypes.ANNOUNCE:
                    DecrementConcurrentAnnounceCount();
                    IncrementAnnounceRequestErrorsCounter();
                    UpdateAnnounceDurationCounter(rtspContext.ElapsedTime);
                    break;
                case RtspMethodTypes.DESCRIBE:
                    UpdateDescribeDurationCounter(rtspContext.ElapsedTime);
                    break;
                case RtspMethodTypes.GET_PARAMETER:
                    IncrementGetParameterRequestErrorsCounter();
                    UpdateGetParameterDurationCounter(rtspContext.ElapsedTime);
                    break;
                case RtspMethodTypes.SETUP:
                    IncrementSetupRequestErrorsCounter();
                    UpdateSetupDurationCounter(rtspContext.ElapsedTime);
                    break;
            }

            Logger.TraceRtspInformation(
                response,
                "Request {0} - Sending error response for {1} request [error={2}]",
                request.Header.CSeq,
                request.Method,
                errorCode);
            // Sent asynchronously; OnResponseSent completes the send with the same context as
            // state.
            rtspContext.Callback.BeginSendResponse(rtspContext.RequestArgs, response, OnResponseSent, rtspContext);
            Logger.TraceDebug("SendErrorResponse: out");
        }

        /// <summary>
        /// Sends a secure parameter response. (GetParameterResponse)
        /// </summary>
        /// <param name="certificate">Certificate</param>
        /// <param name="securityToken">Security token</param>
        /// <param name="validUntil">Valid until</param>
        /// <param name="context">Context</param>
        public void SendGetParameterResponse(string certificate, string securityToken, DateTime validUntil, IMediaRouterRequestContext context)
        {
            // Validate request
            RtspRequestContext getParameterContext = context as RtspRequestContext;
            if (getParameterContext == null)
            {
                Logger.TraceWarning("SendGetParameterResponse => invalid context provided.");
                return;
            }

            Logger.TraceDebug("SendGetParameterResponse: in");

            // Response with source description
            RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.OK };
            response.SetDebugContext(getParameterContext.RequestArgs.GetDebugContext());

            // The certificate header is added only for a non-empty certificate. The token header
            // goes out together with its validity header only for a non-empty token, so with both
            // empty the reply is a bare OK.
            if (!string.IsNullOrEmpty(certificate))
            {
                response.Header.AddHeaderField(new RtspHeaderServerCertificate(certificate));
            }

            if (!string.IsNullOrEmpty(securityToken))
            {
                response.Header.AddHeaderField(new RtspHeaderSecurityToken(securityToken));
                response.Header.AddHeaderField(new RtspHeaderSecurityTokenValidity(validUntil));
            }

            Logger.TraceRtspInformation(
                response,
                "Request {0} [{1}] - Sending getparameter response",
                getParameterContext.Request.Header.CSeq, DateTime.UtcNow.ToString("HH:mm:ss.fffffff"));
            getParameterContext.Callback.BeginSendResponse(getParameterContext.RequestArgs, response, OnResponseSent, getParameterContext);

            UpdateGetParameterDurationCounter(getParameterContext.ElapsedTime);

            Logger.TraceDebug("SendGetParameterResponse: out");
        }

        /// <summary>
        /// Sends an RTSP SETUP response. (RouteResponse)
        /// </summary>
        /// <param name="uri">URI</param>
        /// <param name="transport">Transport</param>
        /// <param name="certificate">Certificate.</param>
        /// <param name="securityToken">Security token</param>
        /// <param name="validity">Security token validity</param>
        /// <param name="context">Context</param>
        /// <param name="requestVersion">The version of the client we received the request from.</param>
        /// <param name="targetVersion">The target version of the client we are sending the response to.</param>
        /// <param name="consumerSubnet">The consumer subnet ID</param>
        public void SendSetupResponse(
            IFusionStreamUri uri,
            NetworkTransports transport,
            string certificate,
            string securityToken,
            DateTime validity,
            IMediaRouterRequestContext context,
            Version requestVersion,
            Version targetVersion,
            Guid consumerSubnet)
        {
            // Validate request
            RtspRequestContext setupContext = context as RtspRequestContext;
            if (setupContext == null)
            {
                Logger.TraceWarning("SendSetupResponse => invalid context provided.");
                return;
            }

            // Clients that send no X-RtspClientVersion header get a URI whose extra endpoints have
            // been removed from the query; clients that send the header keep them.
            if (setupContext.Request.Header.GetHeaderField("X-RtspClientVersion") == null)
            {
                FusionStreamUriBuilder uriBuilder = FusionStreamUriBuilder.Create(uri);
                uriBuilder.QueryBuilder.OtherEndPoints.Clear();
                uri = uriBuilder.Build();
            }

            Logger.TraceDebug("SendSetupResponse: in");
            Logger.TraceDebug("Sending setup response => Transport='{0}', FusionStreamUri='{1}'", transport, uri);

            // Builds the Transport header from the chosen transport. TCP sets only the protocol.
            // UDP echoes the client's RTP port from the request's Transport header in unicast
            // mode. Multicast echoes the port too and sets destination IPAddress.Any and RTP port
            // 0.
            RtspHeaderTransport rtspHeaderTransport = new RtspHeaderTransport();
            string transportDescription = string.Empty;

            switch (transport)
            {
                case NetworkTransports.Tcp:
                    rtspHeaderTransport.Transport = "TCP";
                    Logger.TraceDebug("Sending route for TCP stream.");
                    transportDescription = transport.ToString();
                    break;
                case NetworkTransports.Udp:
                    // Requires the SETUP request to carry a Transport header of type
                    // RtspHeaderTransport when UDP or multicast was chosen, because the cast and
                    // the port copy depend on it.
                    RtspHeaderTransport requestTransport = (RtspHeaderTransport)(setupContext.RequestArgs.Message.Header.GetHeaderField("Transport"));
                    rtspHeaderTransport.ClientPortRtp = requestTransport.ClientPortRtp;
                    rtspHeaderTransport.Transport = "UDP";
                    rtspHeaderTransport.TransportMode = "unicast";
                    Logger.TraceDebug("Sending route for UDP stream [port={0}].", rtspHeaderTransport.ClientPortRtp);
                    transportDescription = string.Format("{0} using port {1}", transport, rtspHeaderTransport.ClientPortRtp);
                    break;
                case NetworkTransports.Multicast:
                    RtspHeaderTransport reqTransport = (RtspHeaderTransport)(setupContext.RequestArgs.Message.Header.GetHeaderField("Transport"));
                    rtspHeaderTransport.ClientPortRtp = reqTransport.ClientPortRtp;
                    rtspHeaderTransport.Transport = "UDP";
                    rtspHeaderTransport.TransportMode = "multicast";
                    rtspHeaderTransport.Destination = IPAddress.Any;
                    rtspHeaderTransport.PortRtp = 0;
                    break;
            }

            // The answer is a SeeOther redirect: the client is pointed to the stream URI given in
            // the Location header.
            RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.SeeOther };
            response.SetDebugContext(setupContext.RequestArgs.GetDebugContext());
            response.Header.AddHeaderField(rtspHeaderTransport);

            string uriCommandForClient = uri.ToString();
            // If either the request version or the target version is older than
            // FeatureVersions.FusionStreamVersion, the URI is downgraded. Example: a target at
            // that version with a request below it still gets the downgraded form.
            if (targetVersion < FeatureVersions.FusionStreamVersion || requestVersion < FeatureVersions.FusionStreamVersion)
            {
                uriCommandForClient = FusionStreamUriHelper.Downgrade(uri);
            }

            response.Header.AddHeaderField(new RtspHeaderField("Location", uriCommandForClient));

            // Guid.Empty means there is no consumer subnet, and then no X-SubnetId header is sent.
            if (consumerSubnet != Guid.Empty)
            {
                response.Header.AddHeaderField(new RtspHeaderField("X-SubnetId", consumerSubnet.ToString()));
            }

            if (!string.IsNullOrEmpty(certificate))
            {
                response.Header.AddHeaderField(new RtspHeaderServerCertificate(certificate));
            }

            if (!string.IsNullOrEmpty(securityToken))
            {
                response.Header.AddHeaderField(new RtspHeaderSecurityToken(securityToken));
                response.Header.AddHeaderField(new RtspHeaderSecurityTokenValidity(validity));
            }

            Logger.TraceRtspInformation(
                response,
                "Request {0} [{2}] - Sending setup response for {1}",
                setupContext.Request.Header.CSeq,
                transportDescription,
                DateTime.UtcNow.ToString("HH:mm:ss.fffffff"));
            setupContext.Callback.BeginSendResponse(setupContext.RequestArgs, response, OnResponseSent, setupContext);

            UpdateSetupDurationCounter(setupContext.ElapsedTime);

            Logger.TraceDebug("SendSetupResponse: out");
        }

        /// <summary>
        /// Starts listening for incoming RTSP ANNOUNCE requests.
        /// </summary>
        /// <param name="listenPort">TCP port</param>
        /// <param name="secure">Use secure connections</param>
        public void StartListen(int listenPort, bool secure)
        {
            try
            {
                // Restart is supported: a running server is stopped first, and a leftover worker
                // thread is detached and disposed, so each start gets a fresh worker named after
                // the port.
                m_healthComponent.Clear();

                if (m_rtspServer != null)
                {
                    StopListen();
                }

                // StopListen already nulls the worker, so this branch handles a worker that exists
                // without a server.
                if (m_workerThread != null)
                {
                    m_workerThread.UnhandledException -= OnWorkerThreadUnhandledException;
                    m_workerThread.Dispose();
                }

                m_workerThread = new WorkerThread($"RtspServer_{listenPort}");
                m_workerThread.UnhandledException += OnWorkerThreadUnhandledException;

                Port = listenPort;
                Secure = secure;
                Logger.TraceInformation("Starting RTSP server on port {0}.", Port);

                // The server binds both IPv4 and IPv6, gets the certificate kept by the
                // constructor and the secure flag, and has authentication turned off.
                m_rtspServer = new RtspServer(
                        Port,
                        "Locator",
                        TimeSpan.Zero,
                        null,
                        secure,
                        m_certificate,
                        null,
                        null,
                        RtspServer.IpVersion.IPV4AndIPV6,
                        131072,
                        -1) {IsAuthenticationEnabled = false};

                // Subscribed only after the new worker thread exists, because OnMessageReceived
                // queues its work onto it.
                m_rtspServer.MessageReceived += OnMessageReceived;

                IsListening = true;
                m_healthComponent.AddDiagnostic("RtspServerController.StartListen", new Synergis.Routables.Notifications.SuccessDiagnosticMessage(ComponentName + " is listening for connections on port " + Port + "."));
            }
            catch (Exception e)
            {
                // A failure is recorded as an error diagnostic under the same key as the success
                // message and then rethrown to the caller.
                m_healthComponent.AddDiagnostic("RtspServerController.StartListen", new Synergis.Routables.Notifications.ErrorDiagnosticMessage(ComponentName + " failed to start.", e));
                throw;
            }
        }

        /// <summary>
        /// Stops listening for incoming RTSP LISTEN requests.
        /// </summary>
        public void StopListen()
        {
            try
            {
                // Each teardown step is guarded by a null check, so calling this when nothing runs
                // only resets the state and records a diagnostic.
                m_healthComponent.Clear();
                Logger.TraceInformation("Stopping RTSP server.");
                IsListening = false;
                Port = -1;
                if (m_rtspServer != null)
                {
                    // Detached before dispose, so this server raises no more OnMessageReceived
                    // calls while it is torn down.
                    m_rtspServer.MessageReceived -= OnMessageReceived;
                    m_rtspServer.Dispose();
                    m_rtspServer = null;
                }

                if (m_workerThread != null)
                {
                    // The worker is disposed after the server, so the server stops producing work
                    // before the queue goes away.
                    m_workerThread.UnhandledException -= OnWorkerThreadUnhandledException;
                    m_workerThread.Dispose();
                    m_workerThread = null;
                }

                m_healthComponent.AddDiagnostic("RtspServerController.StopListen", new Synergis.Routables.Notifications.SuccessDiagnosticMessage(ComponentName + " successfully stopped."));
            }
            catch (Exception e)
            {
                m_healthComponent.AddDiagnostic("RtspServerController.StopListen", new Synergis.Routables.Notifications.ErrorDiagnosticMessage(ComponentName + " failed to stop.", e));
                throw;
            }
        }

        /// <summary>
        /// Health probe: queues a work item that signals an event and waits up to 5000 ms (WaitOne
        /// takes milliseconds) for the worker to run it. If the event is signaled, EndWorkItem
        /// waits for the item to finish and the report says OK. On timeout or any exception, it
        /// reports an error with the worker's stack trace.
        /// </summary>
        internal string PingRtspThread()
        {
            StringBuilder message = new StringBuilder();
            bool result = false;

            using (AutoResetEvent waitLock = new AutoResetEvent(false))
            {
                try
                {
                    IAsyncResult testWorkItem = m_workerThread.BeginWorkItem(() =>
                        {
                            try
                            {
                                // After a timeout the using block may already have disposed the
                                // event, and Set then throws; the empty catch keeps that from
                                // escaping into the worker.
                                waitLock.Set();
                            }
                            catch
                            {
                                // ignored
                            }
                        }, null, null);

                    // Try to thread to start the test work item
                    if (waitLock.WaitOne(5000))
                    {
                        result = true;

                        // wait for method to complete
                        m_workerThread.EndWorkItem(testWorkItem);
                    }
                }
                catch (Exception)
                {
                    // in doubt, we don't want to bring down the package for this diag tool
                    result = false;
                }
            } // end using

            if (result)
            {
                message.AppendLine("         RtspWorkerThread : OK");
            }
            else
            {
                message.AppendLine("         RtspWorkerThread : *** ERROR: The Rtsp worker thread is not responding ***");
                message.AppendFormat("\tStack trace :\r\n{0}\r\n", CallSynchronizer.GetStackTrace(m_workerThread).Tabify());
            }

            return message.ToString();
        }

        [UserCommand("Media Router commands")]
        [DebugMethod(
            DisplayName = "RequestStatus",
            Description = "Displays the status of stream requests to the Media Router.")]
        internal void RequestStatus()
        {
            // Writes into DebugMethodContext.Output; each line left-aligns the counter name in a
            // 38-character column.
            StringBuilder message = DebugMethodContext.Output;
            message.AppendLine(" Request Status ----------------------------------------");
            message.AppendLine();

            try
            {
                long setupRequestCount = m_counters.SetupRequestCount.RawValue;
                message.AppendFormat(" {0,-38} : {1}\r\n", PerformanceCounters.MediaRouter.SetupRequests.CounterName, setupRequestCount);

                long setupRequestErrorCount = m_counters.SetupRequestErrorCount.RawValue;
                message.AppendFormat(" {0,-38} : {1}\r\n", PerformanceCounters.MediaRouter.SetupRequestErrors.CounterName, setupRequestErrorCount);

                long setupRequestElapsedTime = m_counters.SetupRequestElapsedTime.RawValue;
                // The average is the accumulated elapsed value divided by the request count, read
                // as ticks. Example: 30,000,000 ticks over 3 setups give 10,000,000 ticks, printed
                // as 1000 ms. A count of 0 prints 0 instead of dividing by zero.
                long averageSetupRequestTimeTicks = setupRequestCount > 0 ? setupRequestElapsedTime / setupRequestCount : 0;
                TimeSpan averageSetupRequestTime = new TimeSpan(averageSetupRequestTimeTicks);
                message.AppendFormat(" {0,-38} : {1} ms\r\n", PerformanceCounters.MediaRouter.AverageSetupTime.CounterName, averageSetupRequestTime.TotalMilliseconds);
                message.AppendLine();

                long announceRequestCount = m_counters.AnnounceRequestCount.RawValue;
                message.AppendFormat(" {0,-38} : {1}\r\n", PerformanceCounters.MediaRouter.AnnounceRequests.CounterName, announceRequestCount);

                long announceRequestErrorCount = m_counters.AnnounceRequestErrorCount.RawValue;
                message.AppendFormat(" {0,-38} : {1}\r\n", PerformanceCounters.MediaRouter.AnnounceRequestErrors.CounterName, announceRequestErrorCount);

                long announceRequestElapsedTime = m_counters.AnnounceRequestElapsedTime.RawValue;
                long averageAnnounceRequestTimeTicks = announceRequestCount > 0 ? announceRequestElapsedTime / announceRequestCount : 0;
                averageSetupRequestTime = new TimeSpan(averageAnnounceRequestTimeTicks);
                message.AppendFormat(" {0,-38} : {1}\r\n", PerformanceCounters.MediaRouter.AverageAnnounceTime.CounterName, averageSetupRequestTime.TotalMilliseconds);
                message.AppendLine();

                // GetParameter requests
                long getParameterRequestCount = m_counters.GetParameterRequestCount.RawValue;
                message.AppendFormat(" {0,-38} : {1}\r\n", PerformanceCounters.MediaRouter.GetParameterRequests.CounterName, getParameterRequestCount);

                long getParameterRequestErrorCount = m_counters.GetParameterRequestErrorCount.RawValue;
                message.AppendFormat(" {0,-38} : {1}\r\n", PerformanceCounters.MediaRouter.GetParameterRequestErrors.CounterName, getParameterRequestErrorCount);

                long getParameterRequestElapsedTime = m_counters.GetParameterRequestElapsedTime.RawValue;
                long averageGetParameterRequestTimeTicks = setupRequestCount > 0 && getParameterRequestCount > 0 ? getParameterRequestElapsedTime / getParameterRequestCount : 0;
                averageSetupRequestTime = new TimeSpan(averageGetParameterRequestTimeTicks);
                message.AppendFormat(" {0,-38} : {1} ms\r\n", PerformanceCounters.MediaRouter.AverageGetParameterTime.CounterName, averageSetupRequestTime.TotalMilliseconds);
            }
            catch (Exception e)
            {
                // A failure while reading a counter is printed into the output instead of thrown,
                // and the finally block adds a blank line either way.
                message.AppendFormat(" *** ERROR : {0}\r\n", e);
            }
            finally
            {
                message.AppendLine();
            }

            message.AppendLine("-------------------------------------------------------");
        }

        [UserCommand("Media Router commands")]
        [DebugMethod(
            DisplayName = "ResetRequestStatus",
            Description = "Resets stream requests status counters.")]
        internal void ResetRequestStatus()
        {
            // Resets the setup and announce counts, error counts and elapsed totals, so the
            // averages shown by RequestStatus start over from zero.
            StringBuilder message = DebugMethodContext.Output;
            try
            {
                m_counters.SetupRequestCount.Reset();
                message.AppendFormat(PerformanceCounters.MediaRouter.SetupRequests.CounterName + " counter reset.\r\n");

                m_counters.SetupRequestErrorCount.Reset();
                message.AppendFormat(PerformanceCounters.MediaRouter.SetupRequestErrors.CounterName + " counter reset.\r\n");

                m_counters.SetupRequestElapsedTime.Reset();
                message.AppendFormat(PerformanceCounters.MediaRouter.AverageSetupTime.CounterName + " counter reset.\r\n");

                m_counters.AnnounceRequestCount.Reset();
                message.AppendFormat(PerformanceCounters.MediaRouter.AnnounceRequests.CounterName + " counter reset.\r\n");

                m_counters.AnnounceRequestErrorCount.Reset();
                message.AppendFormat(PerformanceCounters.MediaRouter.AnnounceRequestErrors.CounterName + " counter reset.\r\n");

                m_counters.AnnounceRequestElapsedTime.Reset();
                message.AppendFormat(PerformanceCounters.MediaRouter.AverageAnnounceTime.CounterName + " counter reset.\r\n");
            }
            catch (Exception e)
            {
                message.AppendFormat(" *** ERROR : {0}\r\n", e);
            }
            finally
            {
                message.AppendLine();
            }
        }

        /// <summary>
        /// Return status
        /// </summary>
        /// <returns>The server status</returns>
        internal string Status()
        {
            // Port and Secure are printed only while listening. The session list comes from the
            // current RtspServer, and any exception is written into the returned text instead of
            // thrown.
            StringBuilder message = new StringBuilder();
            try
            {
                message.AppendFormat("       Listening : {0}\r\n", IsListening ? "yes" : "*** NO ***");
                if (IsListening)
                {
                    message.AppendFormat("            Port : {0}\r\n", Port);
                    message.AppendFormat("            Secure : {0}\r\n", Secure);
                }

                message.AppendLine();
                message.AppendLine(" Connected session :");
                message.AppendLine(m_rtspServer.GetSessionStatus().Tabify());
            }
            catch (Exception e)
            {
                message.AppendFormat(" *** ERROR : {0}", e);
            }

            return message.ToString();
        }

        #endregion Public / Internal Methods

        #region Private Methods

        /// <summary>
        /// Builds the event args shared by DESCRIBE, SETUP and GET_PARAMETER from the request URL
        /// and headers, and attaches the context the subscriber must hand back to a Send*Response
        /// method.
        /// </summary>
        private RouteRequestEventArgs GetRouteRequestFromRtspRequest(RtspRequestContext rtspContext, RtspRequest request)
        {
            // Other endpoints in the URL query are removed, so the route request carries only the
            // main stream URI.
            FusionStreamUriBuilder builder = FusionStreamUriBuilder.Create(request.Url.ToString());
            builder.QueryBuilder.OtherEndPoints.Clear();
            IFusionStreamUri fusionUri = builder.Build();

            RouteRequestEventArgs descriptionRequest = new RouteRequestEventArgs
            {
                FusionStreamUri = fusionUri,
                RequestVersion = (fusionUri.Path.Version < request.Header.ClientVersion) ? fusionUri.Path.Version : request.Header.ClientVersion
            };

            // Extract the user agent
            RtspHeaderUserAgent userAgent = request.Header.GetHeaderField("User-Agent") as RtspHeaderUserAgent;
            if (userAgent != null)
            {
                // A valid User-Agent provides guid, name and type; an invalid one still supplies
                // its raw value as the application name.
                if (userAgent.IsValid)
                {
                    descriptionRequest.ApplicationGuid = userAgent.ApplicationGuid;
                    descriptionRequest.ApplicationName = userAgent.ApplicationName;
                    descriptionRequest.ApplicationType = userAgent.ApplicationType;
                }
                else
                {
                    descriptionRequest.ApplicationName = userAgent.Value;
                }
            }

            descriptionRequest.Session = rtspContext.Request.Header.Session;

            // Extract user authorization
            RtspHeaderAuthorization authorization = request.Header.GetHeaderField("Authorization") as RtspHeaderAuthorization;
            if (authorization != null)
            {
                descriptionRequest.Username = authorization.Username;
                descriptionRequest.Password = authorization.Password;
            }

            // Extract the subnet identifier
            RtspHeaderField subnetIdHdr = request.Header.GetHeaderField("X-SubnetId");
            if (subnetIdHdr != null)
            {
                // A malformed X-SubnetId is logged and ignored, leaving SubnetId unset.
                if (Guid.TryParse(subnetIdHdr.Value, out Guid subnetId))
                {
                    descriptionRequest.SubnetId = subnetId;
                }
                else
                {
                    Logger.TraceWarning("Unable to parse network ID (Value={0})", subnetIdHdr.Value);
                }
            }

            // Extract the private address of the consumer
            RtspHeaderClientInfo clientInfo = (RtspHeaderClientInfo)request.Header.GetHeaderField("X-ClientInfo");
            if (clientInfo != null)
            {
                descriptionRequest.PrivateAddress = clientInfo.PrivateAddress;
            }

            // PublicAddress is the peer address the request was received from, while
            // PrivateAddress is what the client reported in X-ClientInfo.
            descriptionRequest.PublicAddress = request.ReceivedFrom.Address;
            descriptionRequest.Transport = NetworkTransports.Any;

            // Extract the transport (optional because of backward compatibility with old clients)
            RtspHeaderTransport transport = request.Header.GetHeaderField("Transport") as RtspHeaderTransport;
            // Without a Transport header the value stays Any. With one, TCP maps to Tcp, unicast
            // mode maps to Tcp|Udp, and anything else maps to Any. Example: protocol UDP with mode
            // unicast yields Tcp|Udp.
            if (transport != null)
            {
                if (transport.Transport == "TCP")
                {
                    descriptionRequest.Transport = NetworkTransports.Tcp;
                }
                else if (transport.TransportMode == "unicast")
                {
                    descriptionRequest.Transport = NetworkTransports.Tcp | NetworkTransports.Udp;
                }
                else
                {
                    descriptionRequest.Transport = NetworkTransports.Any;
                }
            }

            // Extract the client certificate
            RtspHeaderSecurityToken securityToken = (RtspHeaderSecurityToken)request.Header.GetHeaderField("X-SecurityToken");
            // The request's client certificate is attached only when a security token header is
            // present.
            if (securityToken != null)
            {
                descriptionRequest.SecurityToken = securityToken.ValueDecoded;
                descriptionRequest.ClientCertificate = request.ClientCertificate;
            }

            descriptionRequest.Context = rtspContext;
            return descriptionRequest;
        }

        /// <summary>
        /// Runs on the worker thread for every queued message. A request whose connection is
        /// already disposed or disconnected is dropped without reply, and a dropped ANNOUNCE
        /// releases the in-flight slot taken in OnMessageReceived.
        /// </summary>
        private void HandleRequest(IRtspServerCallback callback, RtspMessageReceivedEventArgs receivedEventArgs)
        {
            if (!(receivedEventArgs.Message is RtspRequest request))
            {
                return;
            }

            if (receivedEventArgs.Connection.IsDisposed || !receivedEventArgs.Connection.Connected)
            {
                if (request.Method == RtspMethodTypes.ANNOUNCE)
                {
                    DecrementConcurrentAnnounceCount();
                }

                return;
            }

            Logger.TraceDebug("Handling RTSP request '{0}'", request.Method);
            // The context bundles the callback and the received message args; every later response
            // for this request goes through it.
            RtspRequestContext context = new RtspRequestContext(callback, receivedEventArgs);
            switch (request.Method)
            {
                case RtspMethodTypes.DESCRIBE:
                    // Request counters are incremented before dispatch, so requests that later
                    // fail in their handler are still counted.
                    IncrementDescribeRequestsCounter();
                    OnDescribe(context);
                    break;

                case RtspMethodTypes.SETUP:
                    IncrementSetupRequestsCounter();
                    OnSetup(context);
                    break;

                case RtspMethodTypes.ANNOUNCE:
                    IncrementAnnounceRequestsCounter();
                    OnAnnounce(context);
                    break;

                case RtspMethodTypes.GET_PARAMETER:
                    IncrementGetParameterRequestsCounter();
                    OnGetParameter(context);
                    break;

                default:
                    // Other methods are answered synchronously with NotImplemented, without
                    // creating a context or touching any counter.
                    Logger.TraceRtspWarning( request, "Method {0} not supported", request.Method);
                    RtspResponse response = new RtspResponse { Status = RtspResponseStatusCodes.NotImplemented };
                    response.SetDebugContext(receivedEventArgs.GetDebugContext());
                    callback.SendResponse(receivedEventArgs, response);
                    break;
            }

            Logger.TraceDebug("HandleRequest: out");
        }

        /// <summary>
        /// Called once on whichever path ends an admitted ANNOUNCE. After the interlocked
        /// decrement, a negative value triggers an assertion and is set back to 0, so later
        /// admission checks never compare against a value below zero.
        /// </summary>
        private void DecrementConcurrentAnnounceCount()
        {
            Logger.TraceDebug("DecrementConcurrentAnnounceCount. Count before decrement:{0}", m_announceInQueueCounter);
            Interlocked.Decrement(ref m_announceInQueueCounter);
            Logger.Assert(m_announceInQueueCounter >= 0, "Bug in the m_announceInQueueCounter management. Should never be below zero.");
            if (m_announceInQueueCounter < 0)
            {
                m_announceInQueueCounter = 0;
            }
        }

        /// <summary>
        /// Interlocked, because increments happen on the event thread while decrements happen on
        /// other threads.
        /// </summary>
        private void IncrementConcurrentAnnounceCount()
        {
            Logger.TraceDebug("IncrementConcurrentAnnounceCount. Count before increment:{0}", m_announceInQueueCounter);
            Interlocked.Increment(ref m_announceInQueueCounter);
        }

        /// <summary>
        /// Each counter helper skips a counter instance that is null, so a missing counter never
        /// throws during request handling.
        /// </summary>
        private void IncrementAnnounceRequestErrorsCounter()
        {
            if (m_counters.AnnounceRequestErrorCount != null)
            {
                m_counters.AnnounceRequestErrorCount.Increment();
            }
        }

        /// <summary>
        /// Called from HandleRequest, so announces refused by the concurrency limit in
        /// OnMessageReceived are not included in this count.
        /// </summary>
        private void IncrementAnnounceRequestsCounter()
        {
            if (m_counters.AnnounceRequestCount != null)
            {
                m_counters.AnnounceRequestCount.Increment();
            }
        }

        private void IncrementDescribeRequestsCounter()
        {
            if (m_counters.DescribeRequestCount != null)
            {
                m_counters.DescribeRequestCount.Increment();
            }
        }

        /// <summary>
        /// Used only from SendErrorResponse for failed GET_PARAMETER requests.
        /// </summary>
        private void IncrementGetParameterRequestErrorsCounter()
        {
            if (m_counters.GetParameterRequestErrorCount != null)
            {
                m_counters.GetParameterRequestErrorCount.Increment();
            }
        }

        private void IncrementGetParameterRequestsCounter()
        {
            if (m_counters.GetParameterRequestCount != null)
            {
                m_counters.GetParameterRequestCount.Increment();
            }
        }

        /// <summary>
        /// Used only from SendErrorResponse for failed SETUP requests.
        /// </summary>
        private void IncrementSetupRequestErrorsCounter()
        {
            if (m_counters.SetupRequestErrorCount != null)
            {
                m_counters.SetupRequestErrorCount.Increment();
            }
        }

        private void IncrementSetupRequestsCounter()
        {
            if (m_counters.SetupRequestCount != null)
            {
                m_counters.SetupRequestCount.Increment();
            }
        }

        private void RaiseStreamAnnounced(StreamOwner streamOwner, StreamOwnerInfo ownerInfo, Lantedor.Net.Streaming.Sdp.SessionDescriptor sdp, string securityToken, RtspRequestContext context)
        {
            // ConfigurationReceived is raised before AnnouncedReceived, each only when it has
            // subscribers; exceptions thrown by either propagate to the catch block in OnAnnounce.
            ConfigurationReceived?.Invoke(this, System.EventArgs.Empty);
            AnnouncedReceived?.Invoke(this, new StreamAnnouncementEventArgs(streamOwner, ownerInfo, sdp, securityToken, context));
        }

        /// <summary>
        /// Called from Dispose; a close failure is logged and swallowed so disposal still
        /// completes.
        /// </summary>
        private void ReleasePerformanceCounters()
        {
            try
            {
                if (m_counters != null)
                {
                    m_counters.Close();
                }
            }
            catch (Exception e)
            {
                Logger.TraceError(e, "Error releasing performance counters.");
            }
        }

        /// <summary>
        /// The duration helpers add a request's elapsed time to a running total; RequestStatus
        /// divides that total by the matching request count.
        /// </summary>
        private void UpdateAnnounceDurationCounter(TimeSpan elapsedTime)
        {
            if (m_counters.AnnounceRequestElapsedTime != null)
            {
                m_counters.AnnounceRequestElapsedTime.Increment(elapsedTime);
            }
        }

        private void UpdateDescribeDurationCounter(TimeSpan elapsedTime)
        {
            if (m_counters.DescribeRequestElapsedTime != null)
            {
                m_counters.DescribeRequestElapsedTime.Increment(elapsedTime);
            }
        }

        /// <summary>
        /// Fed by both SendGetParameterResponse and SendErrorResponse, so the total covers
        /// successful and failed GET_PARAMETER requests.
        /// </summary>
        private void UpdateGetParameterDurationCounter(TimeSpan elapsedTime)
        {
            if (m_counters.GetParameterRequestElapsedTime != null)
            {
                m_counters.GetParameterRequestElapsedTime.Increment(elapsedTime);
            }
        }

        private void UpdateSetupDurationCounter(TimeSpan elapsedTime)
        {
            if (m_counters.SetupRequestElapsedTime != null)
            {
                m_counters.SetupRequestElapsedTime.Increment(elapsedTime);
            }
        }

        #endregion Private Methods

        #endregion Methods


        #region Fields

        /// <summary>
        /// Certificate passed to every RtspServer created in StartListen.
        /// </summary>
        private readonly string m_certificate;
        /// <summary>
        /// Opened in the constructor and closed in Dispose; shared by the request handlers, the
        /// response senders and the debug commands.
        /// </summary>
        private readonly RtspPerformanceCounters m_counters;
        private readonly HealthComponent m_healthComponent;
        /// <summary>
        /// When false, OnAnnounce releases the admission slot and ignores the request without
        /// replying.
        /// </summary>
        private readonly bool m_streamAnnounceEnabled;

        /// <summary>
        /// Number of ANNOUNCE requests admitted by OnMessageReceived and not yet ended; it is
        /// compared against MaxRtspAnnounceConcurrency and changed with Interlocked.
        /// </summary>
        private int m_announceInQueueCounter;
        private bool m_isDisposed;
        /// <summary>
        /// Null while not listening; created by StartListen and disposed and cleared by StopListen.
        /// </summary>
        private RtspServer m_rtspServer;
        /// <summary>
        /// One worker that serializes request handling and the removals queued by connection-close
        /// handlers; recreated on each StartListen and null after StopListen.
        /// </summary>
        private WorkerThread m_workerThread;

        #endregion Fields
    }
}
