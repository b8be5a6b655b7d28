#region Using Directives

using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Source;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Serialization;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Definitions;

#endregion

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Main interface to communicate with the streaming agent service
    /// </summary>
    [AllowSynchronousCalls]
    interface IMediaStreamingAgent
    {
        /// <summary>
        /// Gets the agent configuration
        /// </summary>
        AgentConfiguration Configuration { get; }

        /// <summary>
        /// Verifies if the request must be redirected to another strreaming agent/server.
        /// </summary>
        /// <param name="cameraId">The camera guid.</param>
        /// <param name="clientAddressFamily">The client address family</param>
        /// <param name="protocol">The protocol used to connect</param>
        /// <param name="streamUsage">The stream usage</param>
        /// <returns>A list of reachable endpoints or nothing if redirection is not required.</returns>
        Task<AgentIpEndPoints> IsRedirectionRequiredAsync(
                    Guid? cameraId,
                    AddressFamily clientAddressFamily,
                    CommunicationProtocol protocol,
                    RequestedStreamUsage streamUsage);

        /// <summary>
        /// Describe the live stream for a given camera or the remote stream. SDP will be within the response.
        /// </summary>
        /// <param name="streamRequest">The stream request.</param>
        /// <returns>Awaitable task.</returns>
        Task<SessionDescriptor> DescribeAsync(StreamRequest streamRequest);

        /// <summary>
        /// Setup the stream with the appropriate source.
        /// </summary>
        /// <param name="streamWriterFactory">The stream writer for that session.</param>
        /// <param name="sessionId">The requested session ID.</param>
        /// <param name="streamRequest">The setup stream request.</param>
        /// <returns>Awaitable task.</returns>
        Task<RtspHeaderTransport> SetupAsync(IStreamWriterFactory streamWriterFactory, StringId<SessionId> sessionId, StreamRequest streamRequest);

        /// <summary>
        /// Play call starts media delivery.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        /// <param name="streamRequest">The requested stream request.</param>
        Task<StreamRequestResponse> PlayAsync(StringId<SessionId> sessionId, StreamRequest streamRequest);

        /// <summary>
        /// Pause playback for given session id.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        Task PauseAsync(StringId<SessionId> sessionId);

        /// <summary>
        /// Resume from paused state.
        /// </summary>
        /// <param name="id">The id of the session.</param>
        Task<StreamRequestResponse> ResumeAsync(StringId<SessionId> id);

        /// <summary>
        /// Teardown the stream and release resources.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        Task TeardownAsync(StringId<SessionId> sessionId);

        /// <summary>
        /// Set a time range that will be played in loop.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="range">The time range.</param>
        Task SetLoopRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range);

        /// <summary>
        /// Set the DateTime range used to control the timeline.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="range">The timeline renge.</param>
        Task SetTimelineRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range);

        /// <summary>
        /// Seek a given DateTime in the play sequence.
        /// </summary>
        /// <param name="id">The id of the session.</param>
        /// <param name="seekTime">The time we want to start playing.</param>
        /// <param name="speed">The requested play speed.</param>
        /// <param name="generation">The generation to play.</param>
        Task SeekAsync(StringId<SessionId> id, DateTime seekTime, PlaySpeed speed, Generation generation = null);

        /// <summary>
        /// Set the playback speed.
        /// </summary>
        /// <param name="id">The id of the session.</param>
        /// <param name="speed">The requested playback speed.</param>
        /// <param name="generation">The generation to switch to.</param>
        Task SetSpeedAsync(StringId<SessionId> id, PlaySpeed speed, Generation generation = null);

        /// <summary>
        /// Play next frame.
        /// </summary>
        /// <param name="id">The session id.</param>
        Task NextFrameAsync(StringId<SessionId> id);

        /// <summary>
        /// Play previous frame.
        /// </summary>
        /// <param name="id">The session id.</param>
        Task PreviousFrameAsync(StringId<SessionId> id);

        /// <summary>
        /// Stop streaming for the given session.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="isCleanStop">Clean stop is preceded by a TEARDOWN</param>
        Task StopAsync(StringId<SessionId> sessionId, bool isCleanStop);

        /// <summary>
        /// Sets the transcoding parameters.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="supportedVideoFormats">The supported video formats of the client.</param>
        /// <param name="transcodingParameters">The transcoding parameters.</param>
        Task SetTranscodingParametersAsync(
            StringId<SessionId> sessionId,
            List<SupportedVideoFormat> supportedVideoFormats,
            TranscodingParameters transcodingParameters);

        /// <summary>
        /// Controls a PTZ command
        /// </summary>
        /// <param name="sessionId">The session id</param>
        /// <param name="command">The command</param>
        /// <param name="arg1">The first argument</param>
        /// <param name="arg2">The second argument, possibly null</param>
        void ControlPtz(StringId<SessionId> sessionId, PtzCommandType command, int arg1, int arg2);

        /// <summary>
        /// Gets the session information for the specified session id
        /// </summary>
        /// <param name="sessionId">The session identifier</param>
        /// <returns>The session information, or null if no such session id exists</returns>
        SessionInfo GetSessionInformation(StringId<SessionId> sessionId);

        /// <summary>
        /// Gets all sessions that meet the provided criteria
        /// </summary>
        /// <param name="searchCriteria">Predicate of the search</param>
        /// <returns>List of SessionInfo instances that match the criteria</returns>
        List<SessionInfo> GetSessionsInformations(Predicate<SessionInfo> searchCriteria);

        /// <summary>
        /// Gets the user guid for a given user name.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="userId">The user guid.</param>
        /// <returns>True if the user name exists, false otherwise.</returns>
        bool GetUserId(string userName, out Guid userId);

        /// <summary>
        /// Gets the password for a given user name.
        /// </summary>
        /// <param name="userName">The user name.</param>
        /// <param name="password">The user password.</param>
        /// <returns>True if the user name exists, false otherwise.</returns>
        bool GetUserPassword(string userName, out string password);

        /// <summary>
        /// Returns the current usage reported by the agent.
        /// </summary>
        /// <returns>Returns the usage.</returns>
        UsageInfo GetUsage();
    }
}
