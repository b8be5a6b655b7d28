using System.Net;
using System.Security.Claims;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Role.Diagnostics;
using Lantedor.Net.Streaming;
using System;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface for a stream route request
    /// </summary>
    public interface IStreamRouteRequest
    {
        /// <summary>
        /// Gets or sets the consumer private address
        /// </summary>
        IPAddress ConsumerPrivateAddress { get; set; }

        /// <summary>
        /// Gets or sets the consumer public address
        /// </summary>
        IPAddress ConsumerPublicAddress { get; set; }

        /// <summary>
        /// Gets or sets the consumer subnet
        /// </summary>
        Guid ConsumerSubnet { get; set; }

        /// <summary>
        /// Fusion Uri
        /// </summary>
        IFusionStreamUri FusionStreamUri { get; set; }

        /// <summary>
        /// True to request route that is shareable, false not to request shareable route.
        /// </summary>
        bool IsShareable { get; set; }

        /// <summary>
        /// Gets or sets if stream is federated or not.
        /// </summary>
        bool IsFederatedStream { get; set; }

        /// <summary>
        /// Gets or sets route supported transport
        /// </summary>
        NetworkTransports RouteSupportedTransport { get; set; }

        /// <summary>
        /// RTSP session ID if any.
        /// </summary>
        string RtspSession { get; set; }

        /// <summary>
        /// Gets or sets the consumer supported transport
        /// </summary>
        NetworkTransports ConsumerSupportedTransport { get; set; }

        /// <summary>
        /// Gets or sets the route request status
        /// </summary>
        RouteRequestStatus Status { get; }

        /// <summary>
        /// Gets debug context for route request.
        /// </summary>
        string DebugContext { get; }

        /// <summary>
        /// Gets or sets the stream owner id
        /// </summary>
        Guid StreamOwner { get; set; }

        /// <summary>
        /// Certificate
        /// </summary>
        string SecurityToken { get; set; }

        /// <summary>
        /// Validity
        /// </summary>
        DateTime SecurityTokenValidity { get; set; }
        
        /// <summary>
        /// Identity of the client that made the initial request
        /// </summary>
        Guid OriginalAuthorizedEntity { get; set; }

        /// <summary>
        /// Gets or sets the requestor identity
        /// </summary>
        ClaimsIdentity RequestorIdentity { get; set; }
    }
}
