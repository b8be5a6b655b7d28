/*
 * Adapts the media streaming agent to the REST streaming interfaces by negotiating a video format
 * with the client, building a stream writer factory and stream request for that format, and
 * starting a session under a newly generated id. Session control calls such as seek, play, pause,
 * speed, frame stepping, stop, transcoding and PTZ take the id that SetupAsync returns and are
 * forwarded to the agent as they are. The agent reference is the only state held, and the root
 * path and HTTP port are read from its configuration once, in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Sockets;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Controllers;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Source;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Source.Writers.Jpeg;
using Lantedor.Media.Gateway.Source.Writers.Mse;
using Lantedor.Media.Gateway.Source.Writers.MultiCodec;
using Lantedor.Media.Gateway.Utility;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Gateway.Agent
{
    class RestAgentAdapter : Loggable, IRestAgentAdapter, IRestStreamingListener
    {
        #region Public methods

        /// <summary>
        /// Copied from the agent configuration's application path when the adapter is constructed;
        /// it has no setter, so it keeps that value for the adapter's lifetime.
        /// </summary>
        public string Root { get; }

        /// <summary>
        /// Copied from the configured HTTP port of the agent's endpoints in the constructor.
        /// </summary>
        public int ListenPort { get; }

        #endregion

        #region Constructor & Members

        /// <summary>
        /// Every public operation below delegates to this agent, and the adapter keeps no session
        /// state of its own.
        /// </summary>
        readonly IMediaStreamingAgent m_mediaStreamingAgent;

        public RestAgentAdapter(IMediaStreamingAgent mediaStreamingAgent)
        {
            m_mediaStreamingAgent = mediaStreamingAgent;
            Root = mediaStreamingAgent.Configuration.ApplicationPath;
            ListenPort = mediaStreamingAgent.Configuration.EndPoints.HttpPort;
        }

        public Task<AgentIpEndPoints> IsRedirectionRequiredAsync(Guid? cameraId, RequestedStreamUsage streamUsage, AddressFamily addressFamily, bool isHttps, Guid authenticatedUser)
        {
            // The HTTPS flag becomes the communication protocol, and the stream usage moves to the
            // last argument of the agent call.
            return m_mediaStreamingAgent.IsRedirectionRequiredAsync(cameraId, addressFamily, isHttps ? CommunicationProtocol.Https : CommunicationProtocol.Http, streamUsage);
        }
        
        #endregion

        #region IRestAgentAdapter

        /// <summary>
        /// Setup a streaming session with the MediaGateway Agent.
        /// </summary>
        /// <param name="stream">Parameters specified by Rest API user.</param>
        /// <param name="outputStream">Output stream where media stream is send.</param>
        /// <param name="authenticatedUser">The current authenticated Synergis/TAM user identifier.</param>
        public async Task<SessionInfo> SetupAsync(Stream stream, IOutputStream outputStream, Guid authenticatedUser)
        {
            // The helper throws BadRequestException when nothing overlaps, so First is never
            // called on an empty list. Order follows the server configuration: with server [H264,
            // Mjpeg] and client [Mjpeg, H264], H264 is picked.
            var matchingFormats = GetMatchingSupportedVideoFormats(stream.SupportedVideoFormats);
            var selectedVideoFormat = matchingFormats.First();

            // The null-conditional means the trace entry and its joined format lists are built
            // only when debug logging is enabled.
            Logger.Debug?.Trace(new TraceEntry($"Picked format {selectedVideoFormat}")
                .SetDetailedMessage(
                "Server formats:{0}\r\nClient formats:{1}",
                m_mediaStreamingAgent.Configuration.SupportedVideoFormats.StringJoin(", "),
                stream.SupportedVideoFormats.StringJoin(", ")));

            // The choice is recorded on the client's stream object before the request is built
            // from it.
            stream.SelectedVideoFormat = selectedVideoFormat;
            // A fresh GUID is generated for every setup, so repeated calls with the same
            // parameters still create separate sessions.
            var sessionId = new StringId<SessionId>(Guid.NewGuid().ToString());

            var factoryAndRequest = BuildFactoryAndRequest(stream, outputStream, authenticatedUser, selectedVideoFormat, matchingFormats, sessionId);

            // Item1 is the writer factory and Item2 is the request, as built by
            // BuildFactoryAndRequest.
            await m_mediaStreamingAgent.SetupAsync(factoryAndRequest.Item1, sessionId, factoryAndRequest.Item2);

            // Session information is read back only after the agent setup has completed, and the
            // negotiated format is written onto it before it is returned.
            var result = m_mediaStreamingAgent.GetSessionInformation(sessionId);
            result.VideoFormat = selectedVideoFormat;
            return result;
        }

        /// <summary>
        /// Get matching video format between agent and client.
        /// </summary>
        /// <param name="supportedVideoFormats">Video formats sent by user with SetUp command.</param>
        /// <returns>All matching SupportedVideoFormat supported by both the agent and the client.</returns>
        List<SupportedVideoFormat> GetMatchingSupportedVideoFormats(ICollection<SupportedVideoFormat> supportedVideoFormats)
        {
            // The server list is iterated and filtered against the client's collection, so the
            // result keeps server preference order. Formats the client sends that the server does
            // not list are dropped.
            var matchingFormats = m_mediaStreamingAgent.Configuration.SupportedVideoFormats
                .Where(preferredFormat => supportedVideoFormats.Contains(preferredFormat))
                .ToList();

            if (!matchingFormats.Any())
            {
                // This exception is the way both SetupAsync and SetTranscodingParametersAsync
                // reject a request with no common format.
                throw new BadRequestException($"Client supported video formats [{supportedVideoFormats.StringJoin(", ")}] does not match " +
                                              $"server supported video formats [{m_mediaStreamingAgent.Configuration.SupportedVideoFormats.StringJoin(", ")}]");
            }

            return matchingFormats;
        }

        /// <summary>
        /// Build StreamWriterFactory and StreamRequest from Stream.
        /// </summary>
        /// <param name="stream">Parameters specified by Rest API user.</param>
        /// <param name="outputStream">Output stream where media stream is sent.</param>
        /// <param name="authenticatedUser">The current authenticated Synergis/TAM user identifier.</param>
        /// <param name="selectedVideoFormat">Client selected VideoFormat.</param>
        /// <param name="matchingFormats">Formats supported by both agent and client.</param>
        /// <param name="sessionId">Session id</param>
        Tuple<IStreamWriterFactory, StreamRequest> BuildFactoryAndRequest(Stream stream, IOutputStream outputStream, Guid authenticatedUser, SupportedVideoFormat selectedVideoFormat, List<SupportedVideoFormat> matchingFormats, StringId<SessionId> sessionId)
        {
            StreamRequest request;
            IStreamWriterFactory streamWriterFactory;
            // When the client gives a live stream usage value, it is cast directly to
            // RequestedStreamUsage. Otherwise the usage defaults to Live.
            RequestedStreamUsage requestedStreamUsage = stream.LiveStreamUsage.HasValue ? (RequestedStreamUsage)stream.LiveStreamUsage.Value : RequestedStreamUsage.Live;

            switch (selectedVideoFormat)
            {
                case SupportedVideoFormat.H264:
                    // H264 requests carry no transcoding parameters (null) and pass the client's
                    // reset-on-seek flag and the full matching list.
                    request = new StreamRequest(stream.Camera, requestedStreamUsage, null, authenticatedUser, selectedVideoFormat, matchingFormats, stream.ResetMseOnSeek);

                    // With at least one matching format, a multi-codec factory that receives the
                    // request is used. An empty list selects the MSE factory.
                    streamWriterFactory = matchingFormats.Count > 0
                        ? new MultiCodecStreamWriterFactory(outputStream, sessionId, m_mediaStreamingAgent.Configuration, request)
                        : (IStreamWriterFactory)new MseStreamWriterFactory(outputStream, sessionId, m_mediaStreamingAgent.Configuration, request);
                    break;
                case SupportedVideoFormat.Mjpeg:

                    // MJPEG output needs transcoding settings, so invalid parameters on the stream
                    // are rejected before any request or factory is created.
                    if (!stream.AreTranscodingParametersValid)
                    {
                        throw new BadRequestException($"Invalid transcoding parameters in stream object: {stream}");
                    }

                    // Unlike H264, the request carries transcoding parameters derived from the
                    // client's stream.
                    request = new StreamRequest(stream.Camera, requestedStreamUsage, TranscodingParameters.FromStream(stream), authenticatedUser, selectedVideoFormat, matchingFormats, stream.ResetMseOnSeek);

                    // Same count-based choice as for H264, but the JPEG fallback factory is built
                    // without the request.
                    streamWriterFactory = matchingFormats.Count > 0
                        ? new MultiCodecStreamWriterFactory(outputStream, sessionId, m_mediaStreamingAgent.Configuration, request)
                        : (IStreamWriterFactory)new JpegStreamWriterFactory(outputStream, sessionId, m_mediaStreamingAgent.Configuration);
                    break;
                default:
                    // Any other format is refused here, even when both server and client list it.
                    throw new BadRequestException($"{selectedVideoFormat} is not supported through REST API");
            }

            // Applied after either branch, so no REST request waits for the first frame.
            request.AwaitFirstFrame = false;
            return Tuple.Create(streamWriterFactory, request);
        }

        #endregion

        #region IServerStreamingClientCallback Methods

        /// <inheritdoc/>
        public Task SetLoopRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range)
        {
            // Forwarded unchanged; the agent resolves the session from the id.
            return m_mediaStreamingAgent.SetLoopRangeAsync(sessionId, range);
        }

        public Task SetTimelineRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range)
        {
            return m_mediaStreamingAgent.SetTimelineRangeAsync(sessionId, range);
        }
        #endregion

        public Task SeekAsync(StringId<SessionId> id, DateTime seekTime, PlaySpeed playSpeed, Generation generation)
        {
            return m_mediaStreamingAgent.SeekAsync(id, seekTime, playSpeed, generation);
        }

        public Task PlayLiveAsync(StringId<SessionId> id)
        {
            // Returning to live goes through the agent's play call, with null as its second
            // argument.
            return m_mediaStreamingAgent.PlayAsync(id, null);
        }

        public Task PauseAsync(StringId<SessionId> id)
        {
            return m_mediaStreamingAgent.PauseAsync(id);
        }

        public Task ResumeAsync(StringId<SessionId> id)
        {
            return m_mediaStreamingAgent.ResumeAsync(id);
        }

        public Task SetSpeedAsync(StringId<SessionId> id, PlaySpeed speed, Generation generation)
        {
            return m_mediaStreamingAgent.SetSpeedAsync(id, speed, generation);
        }

        public Task NextFrameAsync(StringId<SessionId> id)
        {
            return m_mediaStreamingAgent.NextFrameAsync(id);
        }

        public Task PreviousFrameAsync(StringId<SessionId> id)
        {
            return m_mediaStreamingAgent.PreviousFrameAsync(id);
        }

        /// <summary>
        /// The clean-stop flag is passed through so the agent can tell a requested stop from other
        /// terminations.
        /// </summary>
        public Task StopAsync(StringId<SessionId> stringId, bool isCleanStop)
        {
            return m_mediaStreamingAgent.StopAsync(stringId, isCleanStop);
        }

        public Task SetTranscodingParametersAsync(StringId<SessionId> id, List<SupportedVideoFormat> supportedVideoFormats, TranscodingParameters transcodingParameters)
        {
            // New client formats are negotiated again with the same rules as setup, so an update
            // with no overlap fails with BadRequestException before the agent is called.
            var matchingFormats = GetMatchingSupportedVideoFormats(supportedVideoFormats);

            // The whole matching list, in server order, goes to the agent rather than a single
            // chosen format.
            return m_mediaStreamingAgent.SetTranscodingParametersAsync(id, matchingFormats, transcodingParameters);
        }

        public void ControlPtz(StringId<SessionId> id, Synergis.Common.Enumerations.PtzCommandType command, int arg1, int arg2)
        {
            m_mediaStreamingAgent.ControlPtz(id, command, arg1, arg2);
        }

        public SessionInfo GetSessionInformation(StringId<SessionId> sessionId)
        {
            return m_mediaStreamingAgent.GetSessionInformation(sessionId);
        }

        public List<SessionInfo> GetSessionsInformations(Predicate<SessionInfo> searchCriteria)
        {
            // The predicate is evaluated by the agent against its session information, and the
            // matching entries are returned.
            return m_mediaStreamingAgent.GetSessionsInformations(searchCriteria);
        }

        public UsageInfo GetUsage()
        {
            // Usage comes directly from the agent and is not tied to any session.
            return m_mediaStreamingAgent.GetUsage();
        }
    }
}
