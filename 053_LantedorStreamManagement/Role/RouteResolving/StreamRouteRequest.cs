/*
 * Carries one consumer's route request as settable properties that route resolving fills in and
 * reads. The constructor sets permissive defaults (default transports for both consumer and route,
 * shareable) and creates the status bound to this request, which callers cannot replace
 * afterwards.
 */
using System;
using System.Net;
using System.Security.Claims;
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.Diagnostics;

namespace Lantedor.StreamManagement.Role.RouteResolving
{
    /// <summary>
    /// A consumer's request for a stream's route: the stream's URI, the RTSP session it came in
    /// and where the consumer stands; its status follows the request through resolving.
    /// </summary>
    public class StreamRouteRequest : IStreamRouteRequest
    {
        public StreamRouteRequest(IFusionStreamUri fusionStreamUri, string rtspSession, string debugContext)
        {
            FusionStreamUri = fusionStreamUri;
            RtspSession = rtspSession;
            DebugContext = debugContext;
            ConsumerSupportedTransport = NetworkTransports.Default;
            RouteSupportedTransport = NetworkTransports.Default;
            IsShareable = true;
            // The status holds a reference back to this request, so the two are created together
            // and Status has no public setter.
            Status = new RouteRequestStatus(this, null, false);
        }

        public IPAddress ConsumerPrivateAddress { get; set; }

        public IPAddress ConsumerPublicAddress { get; set; }

        public Guid ConsumerSubnet { get; set; }

        public IFusionStreamUri FusionStreamUri { get; set; }

        public bool IsShareable { get; set; }

        public bool IsFederatedStream { get; set; }

        public NetworkTransports RouteSupportedTransport { get; set; }

        public string RtspSession { get; set; }

        public NetworkTransports ConsumerSupportedTransport { get; set; }

        public RouteRequestStatus Status { get; private set; }

        /// <summary>
        /// Fixed at construction, so ToString of one request always shows the same context.
        /// </summary>
        public string DebugContext { get; private set; }

        public Guid StreamOwner { get; set; }

        public string SecurityToken { get; set; }

        public DateTime SecurityTokenValidity { get; set; }

        public Guid OriginalAuthorizedEntity { get; set; }

        public ClaimsIdentity RequestorIdentity { get; set; }

        /// <summary>The consumer's certificate (base 64), empty when it gave none.</summary>
        public string ClientCertificate { get; set; }

        public override string ToString()
        {
            return string.Format("{0} from {1} ({2})", FusionStreamUri, ConsumerPrivateAddress, DebugContext);
        }
    }
}
