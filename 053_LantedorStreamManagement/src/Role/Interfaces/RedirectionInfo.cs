using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Extensions;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.StreamManagement.Role.Interfaces
{
    /// <summary>
    /// Contains information related to the redirection (Address, Media Router Endpoints, Security Token and Certificate)
    /// </summary>
    public sealed class RedirectionInfo
    {
        #region Properties

        /// <summary>
        /// The multicast endpoint description
        /// </summary>
        public IPEndPoint MulticastEndPoint { get; private set; }

        /// <summary>
        /// The transport used for communications.
        /// </summary>
        public NetworkTransports NetworkTransports { get; set; }

        /// <summary>
        /// The fusion stream URI
        /// </summary>
        public IFusionStreamUri FusionStreamUri { get; private set; }

        /// <summary>
        /// All endpoints
        /// </summary>
        public IEnumerable<EndPoint> AllEndPoints { get; private set; }

        /// <summary>
        /// The main endpoint
        /// </summary>
        public EndPoint MainEndPoint
        {
            // Throws InvalidOperationException when the list is empty, so the constructor needs at
            // least one address.
            get { return AllEndPoints.First(); }
        }

        /// <summary>
        /// The other endpoints
        /// </summary>
        public IEnumerable<EndPoint> OtherEndPoints
        {
            // Every endpoint after the first, in the order the addresses were given; empty when
            // there is only one.
            get { return AllEndPoints.Skip(1); }
        }

        /// <summary>
        /// Certificate stream
        /// </summary>
        public string Certificate { get; set; }

        /// <summary>
        /// Security token stream.
        /// </summary>
        public string SecurityToken { get; private set; }

        /// <summary>
        /// When the token expire.
        /// </summary>
        public DateTime SecurityTokenValidity { get; private set; }

        /// <summary>
        /// The version of the consumer source.
        /// </summary>
        public Version TargetVersion { get; set; }

        /// <summary>
        /// The version of the producer source.
        /// </summary>
        public Version SourceVersion { get; set; }

        /// <summary>
        /// The id of the subnet wich the consumer is.
        /// </summary>
        public Guid ConsumerSubnet { get; set; }

        #endregion

        /// <summary>
        /// Create a RedirectionInfo with specific info
        /// </summary>
        /// <param name="fusionStreamUri">The fusion stream URI</param>
        /// <param name="addresses">All the endpoints to use</param>
        /// <param name="networkTransports">The sentinel network transports</param>
        /// <param name="streamLocatorIds">The ids of the locators</param>
        /// <param name="userCredentials">User credentials</param>
        /// <param name="certificate">The certificate to use for the secure transport</param>
        /// <param name="securityToken">Any Security tokens</param>
        /// <param name="validity">the validity of the token</param>
        /// <param name="secure">Does the protocol should be secured</param>
        public RedirectionInfo(IFusionStreamUri fusionStreamUri, IEnumerable<EndPoint> addresses, NetworkTransports networkTransports,
                               IEnumerable<Guid> streamLocatorIds, string userCredentials, string certificate, string securityToken, DateTime validity,
                               bool secure)
        {
            // Taken as a list once so that MainEndPoint and OtherEndPoints read the same snapshot
            // and a lazy source is not enumerated again. Must run before MainEndPoint is used
            // below.
            AllEndPoints = addresses.ToList();

            // Make sure that there will not be a problem with the redirection if we have to parse the userinfo without user name
            userCredentials = String.IsNullOrEmpty(userCredentials) ? String.Empty : userCredentials;

            // Build Fusion URI from scratch
            var builder = FusionStreamUriBuilder.Create(fusionStreamUri);
            // Null is turned into an empty string above, so the builder never receives null user
            // info.
            builder.UserInfo = userCredentials;
            // The first address becomes the URI host; the rest travel in the query, so the order
            // of the addresses decides which endpoint is main.
            builder.EndPoint = MainEndPoint.ToStandardizedString();

            builder.IsSecure = secure;

            // For addresses A, B and C, the URI holds A as its endpoint and B and C as
            // OtherEndPoints.
            builder.QueryBuilder.OtherEndPoints = OtherEndPoints.Select(o => o.ToStandardizedString()).ToList();
            builder.QueryBuilder.StreamLocators = streamLocatorIds.ToList();
            // The URI is built only from the builder state set above, so every field must be
            // assigned before this call.
            FusionStreamUri = builder.Build();

            NetworkTransports = networkTransports;
            Certificate = certificate;
            SecurityToken = securityToken;
            SecurityTokenValidity = validity;
        }
    }
}
