using System;
using System.Collections.Generic;
using Lantedor.StreamManagement.Common;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.EventArgs;
using Lantedor.StreamManagement.MulticastManagement;
using Lantedor.StreamManagement.Role.EventArgs;
using Lantedor.Net.Streaming;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Provides an interface to communicate with stream consumers.
    /// </summary>
    public interface IStreamConsumerInterface : IDisposable
    {
        /// <summary>
        /// (DESCRIBE request).
        /// </summary>
        /// <remarks>Main method to generate SDP file for (DESCRIBE request)</remarks>
        event EventHandler<RouteRequestEventArgs> DescriptionRequested;

        /// <summary>
        /// (SETUP request).
        /// </summary>
        event EventHandler<RouteRequestEventArgs> SetupRequested;

        /// <summary>
        /// (ANNOUNCE response)
        /// </summary>
        event EventHandler<StreamAnnouncementEventArgs> AnnouncedReceived;

        /// <summary>
        /// GET_PARAMETER request.
        /// </summary>
        event EventHandler<RouteRequestEventArgs> GetParameterRequested;

        /// <summary>
        /// Start listening for (DESCRIBE, SETUP) requests.
        /// </summary>
        /// <param name="rtspPort">Port to listen to.</param>
        void StartListen(int rtspPort, bool secure);

        /// <summary>
        /// Stop listening for (DESCRIBE, SETUP) requests.
        /// </summary>
        void StopListen();


        /// <summary>
        /// Sends error response for an RTSP request.
        /// </summary>
        /// <param name="errorCode">Error code</param>
        /// <param name="errorDescription">Error description.</param>
        /// <param name="context">Media Router request context.</param>
        void SendErrorResponse(RouteRequestErrorCode errorCode, string errorDescription, IMediaRouterRequestContext context);

        /// <summary>
        /// Sends the description response for a (DESCRIBE) request.
        /// </summary>
        /// <param name="sdp">sdp data to send.</param>
        /// <param name="context">Media Router request context.</param>
        void SendDescriptionResponse(string sdp, IMediaRouterRequestContext context);

        /// <summary>
        /// Sends the setup response
        /// </summary>
        /// <param name="uri">Fusion Uri</param>
        /// <param name="transport">network transport that consumer will have to use.</param>
        /// <param name="certificate">Media Router certificate</param>
        /// <param name="securityToken">Security token</param>
        /// <param name="validity">Validity of the token</param>
        /// <param name="context">Media router context</param>
        /// <param name="requestVersion">Version of the request</param>
        /// <param name="targetVersion">target version of the request</param>
        /// <param name="consumerSubnet">Subnet where the consumer request comes from</param>
        void SendSetupResponse(IFusionStreamUri uri, NetworkTransports transport, string certificate, string securityToken, DateTime validity, IMediaRouterRequestContext context, Version requestVersion, Version targetVersion, Guid consumerSubnet);

        /// <summary>
        /// Sends the response for an ANNOUNCE request
        /// </summary>
        /// <param name="multicastAssignations">Assigned multicast addresses with stream tokens.</param>
        /// <param name="context">Media Router request context.</param>
        void SendAnnounceResponse(ICollection<MulticastAssignation> multicastAssignations, IMediaRouterRequestContext context);

        /// <summary>
        /// Sends the respsonse for a (GET_PARAMETER) signal keep alive.
        /// </summary>
        /// <param name="certificate">Media Router certificate</param>
        /// <param name="securityToken">Security token</param>
        /// <param name="validUntil">Validity of the token</param>
        /// <param name="context">Media Router request context.</param>
        void SendGetParameterResponse(string certificate, string securityToken, DateTime validUntil,
            IMediaRouterRequestContext context);
    }
}
