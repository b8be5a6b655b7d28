#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Controllers.Api;
using Lantedor.Media.Gateway.Source.Writers;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.VideoSurveillance.Common.Definitions;

#endregion

namespace Lantedor.Media.Gateway.Source
{
    /// <summary>
    /// This interface is implemented by all media sources. It provides all
    /// the necessary means to obtain a live or a recording stream.
    /// </summary>
    interface IMediaSource
    {
        /// <summary>
        /// Gets the camera unique Id
        /// </summary>
        Guid CameraId { get; }

        /// <summary>
        /// Gets or sets the unique id of the session associated with this media source.
        /// </summary>
        StringId<SessionId> SessionId { get; set; }

        /// <summary>
        /// Gets the last applied stream request.
        /// </summary>
        StreamRequest StreamRequest { get; }

        /// <summary>
        /// Occurs when the stream has terminated for unrelated communication reasons
        /// </summary>
        event EventHandler StreamStopped;

        /// <summary>
        /// Destroys the source
        /// </summary>
        Task DisposeAsync();

        /// <summary>
        /// Generates the SDP attribute
        /// </summary>
        /// <param name="streamRequest">Stream request</param>
        Task<SessionDescriptor> GenerateSdpAsync(StreamRequest streamRequest);

        /// <summary>
        /// Returns the multicast writer associated with this source
        /// </summary>
        /// <returns>The multicast writer, or null if no multicast writer is associated with this source</returns>
        IStreamWriter GetMulticastWriter();

        /// <summary>
        /// Get the status of the media source
        /// </summary>
        /// <param name="tabCount">Number of preceding tabs (\t)</param>
        /// <returns>The status of the media source</returns>
        string GetSourceStatus(int tabCount);

        /// <summary>
        /// Gets the status of the attached writer
        /// </summary>
        /// <param name="tabCount">Number of preceding tabs (\t)</param>
        /// <returns>The status of the writer, or N/D if no writer is attached</returns>
        string GetWriterStatus(int tabCount);

        /// <summary>
        /// Initialize the media source
        /// </summary>
        Task InitializeAsync();

        /// <summary>
        /// Next frame.
        /// </summary>
        Task NextFrameAsync();

        /// <summary>
        /// Pause.
        /// </summary>
        Task PauseAsync();

        /// <summary>
        /// Play.
        /// </summary>
        /// <param name="request">The stream request</param>
        Task<StreamRequestResponse> PlayAsync(StreamRequest request);

        /// <summary>
        /// Previous frame.
        /// </summary>
        Task PreviousFrameAsync();

        /// <summary>
        /// Resume.
        /// </summary>
        Task<StreamRequestResponse> ResumeAsync();

        /// <summary>
        /// Set time range to cycle.
        /// </summary>
        /// <param name="range">Time range.</param>
        Task SetLoopRangeAsync(IDateTimeRange range);

        /// <summary>
        /// Use to set the playback speed
        /// </summary>
        /// <param name="speed">The speed</param>
        /// <param name="generation">The generation to use</param>
        Task SetPlaySpeedAsync(PlaySpeed speed, Generation generation);

        /// <summary>
        /// Set time header.
        /// </summary>
        /// <param name="range">Time range.</param>
        Task SetTimelineRangeAsync(IDateTimeRange range);

        /// <summary>
        /// Sets the transcoding parameters.
        /// </summary>
        /// <param name="supportedVideoFormats">The supported video formats.</param>
        /// <param name="transcodingParameters">The transcoding parameters.</param>
        /// <returns>An awaitable task</returns>
        Task SetTranscodingParametersAsync(List<SupportedVideoFormat> supportedVideoFormats, TranscodingParameters transcodingParameters);

        /// <summary>
        /// Controls a PTZ command
        /// </summary>
        /// <param name="command">The command</param>
        /// <param name="arg1">The first argument</param>
        /// <param name="arg2">The second argument, possibly null</param>
        void ControlPtz(PtzCommandType command, int arg1, int arg2);

        /// <summary>
        /// Assign a writer to this source
        /// </summary>
        /// <param name="writer">The writer to assign</param>
        void SetWriter(IStreamWriter writer);
    }
}
