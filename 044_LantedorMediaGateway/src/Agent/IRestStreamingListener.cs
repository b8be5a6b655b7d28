using System;
using System.Net.Sockets;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Role;
using Lantedor.Media.Gateway.Source;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Utility;
using Lantedor.VideoSurveillance.Common.Definitions;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Rest protocol listener
    /// </summary>
    interface IRestStreamingListener
    {
        /// <summary>
        /// Check if the client have to be redirected to another streaming agent/server.  
        /// </summary>
        /// <param name="cameraId">The camera id.</param>
        /// <param name="streamUsage">The stream usage.</param>
        /// <param name="addressFamily">The address family used by client to connect. <see cref="AddressFamily.InterNetwork"/> or <see cref="AddressFamily.InterNetworkV6"/></param>
        /// <param name="isHttps">True if the client is connecting over https.</param>
        /// <param name="authenticatedUser">The authenticated user guid.</param>
        /// <returns>The endpoints or null if redirection is not required.</returns>
        Task<AgentIpEndPoints> IsRedirectionRequiredAsync(Guid? cameraId, RequestedStreamUsage streamUsage, AddressFamily addressFamily, bool isHttps, Guid authenticatedUser);

        /// <summary>
        /// Setup the stream with the appropriate source.
        /// </summary>
        /// <param name="stream">The setup stream request.</param>
        /// <param name="outputStream">The stream writer for that session.</param>
        /// <param name="authenticatedUser">The authenticated user guid.</param>
        /// <returns>The session info.</returns>
        Task<SessionInfo> SetupAsync(Stream stream, IOutputStream outputStream, Guid authenticatedUser);

        /// <summary>
        /// Play call starts media delivery.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        Task PlayLiveAsync(StringId<SessionId> sessionId);

        /// <summary>
        /// Set the DateTime range used to control the timeline.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="range">The timeline renge.</param>
        Task SetTimelineRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range);

        /// <summary>
        /// Set a time range that will be played in loop.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="range">The time range.</param>
        Task SetLoopRangeAsync(StringId<SessionId> sessionId, IDateTimeRange range);  
        
        /// <summary>
        /// Seek a given DateTime in the play sequence.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="seekTime">The time we want to start playing.</param>
        /// <param name="playSpeed">The requested playback speed.</param>
        /// <param name="generation">The generation to play.</param>
        Task SeekAsync(StringId<SessionId> id, DateTime seekTime, PlaySpeed playSpeed, Generation generation);

        /// <summary>
        /// Pause playback for given session id.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        Task PauseAsync(StringId<SessionId> id);

        /// <summary>
        /// Resume paused playback.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        Task ResumeAsync(StringId<SessionId> id);

        /// <summary>
        /// Set the playback speed.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="speed">The requested playback speed.</param>
        /// <param name="generation">The generation to switch to.</param>
        Task SetSpeedAsync(StringId<SessionId> id, PlaySpeed speed, Generation generation);

        /// <summary>
        /// Play next frame.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        Task NextFrameAsync(StringId<SessionId> id);

        /// <summary>
        /// Play previous frame.
        /// </summary>
        /// <param name="sessionId">The session id.</param>
        Task PreviousFrameAsync(StringId<SessionId> id);

        /// <summary>
        /// Stop streaming for the given session.
        /// </summary>
        /// <param name="sessionId">The id of the session.</param>
        /// <param name="isCleanStop">Clean stop is preceded by a teardown</param>
        Task StopAsync(StringId<SessionId> stringId, bool isCleanStop);

        /// <summary>
        /// Sets the transcoding parameters.
        /// </summary>
        /// <param name="id">The id of the session.</param>
        /// <param name="supportedVideoFormats">The supported video formats of the client.</param>
        /// <param name="transcodingParameters">The transcoding parameters.</param>
        Task SetTranscodingParametersAsync(
            StringId<SessionId> id, 
            System.Collections.Generic.List<SupportedVideoFormat> supportedVideoFormats,
            TranscodingParameters transcodingParameters);

        /// <summary>
        /// Controls a PTZ command
        /// </summary>
        /// <param name="sessionId">The session id</param>
        /// <param name="command">The command</param>
        /// <param name="arg1">The first argument</param>
        /// <param name="arg2">The second argument, possibly null</param>
        void ControlPtz(StringId<SessionId> sessionId, Synergis.Common.Enumerations.PtzCommandType command, int arg1, int arg2);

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
        System.Collections.Generic.List<SessionInfo> GetSessionsInformations(Predicate<SessionInfo> searchCriteria);

        /// <summary>
        /// Returns the current usage reported by the agent.
        /// </summary>
        /// <returns>Returns the usage.</returns>
        UsageInfo GetUsage();
    }
}
