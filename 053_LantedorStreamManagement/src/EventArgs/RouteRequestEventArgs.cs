using System;
using System.Net;
using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using Lantedor.StreamManagement.Role.Interfaces;
using Lantedor.VideoSurveillance.Common;

namespace Lantedor.StreamManagement.EventArgs
{
    /// <summary>
    /// Codec public route request event args.
    /// </summary>
    public class RouteRequestEventArgs : System.EventArgs
    {
        /// <summary>
        /// Application unique identifier.
        /// </summary>
        public Guid ApplicationGuid { get; set; }

        /// <summary>
        /// Application name from the request, if available.
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Type of client application.
        /// </summary>
        public Guid ApplicationType { get; set; }

        /// <summary>
        /// Request context, containing any specific request info.
        /// </summary>
        public IMediaRouterRequestContext Context { get; set; }

        /// <summary>
        /// Authentication password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Private client application IP address.
        /// </summary>
        public IPAddress PrivateAddress { get; set; }

        /// <summary>
        /// Public client application IP address.
        /// </summary>
        public IPAddress PublicAddress { get; set; }

        /// <summary>
        /// Synchronization session.
        /// </summary>
        public string Session { get; set; }

        /// <summary>
        /// Subnet requesting the route.
        /// </summary>
        public Guid SubnetId { get; set; }

        /// <summary>
        /// Transport to use for the media route.
        /// </summary>
        public NetworkTransports Transport { get; set; }

        /// <summary>
        /// Fusion stream redirection URI, if applicable.
        /// </summary>
        public IFusionStreamUri FusionStreamUri { get; set; }

        /// <summary>
        /// Authentication user name.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Client applications stores the default behaviour as C++ enums are implicitly convertable to integers.
        /// This property attempts to distiguish between the versions of the client and whether the response is expecting legacy 
        /// behaviour from the 5 version of the stream manager or the current fusion stream uri only behviour
        /// </summary>
        public bool IsLegacyRequest
        {
            // A null version counts as legacy, as does any version below NStream.
            get { return RequestVersion == null || RequestVersion < FeatureVersions.NStream; }
        }

        /// <summary>
        /// Client Version of Request
        /// </summary>
        public Version RequestVersion { get; set; }

        /// <summary>
        /// Security Token
        /// </summary>
        public string SecurityToken { get; set; }

        /// <summary>
        /// Client Certificate
        /// </summary>
        public string ClientCertificate { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public RouteRequestEventArgs()
            : base()
        {
            // Strings default to empty rather than null, so handlers can read them without null
            // checks; the addresses, Context and FusionStreamUri stay null.
            ApplicationGuid = Guid.Empty;
            ApplicationName = String.Empty;
            ApplicationType = Guid.Empty;
            Context = null;
            Password = String.Empty;
            PublicAddress = null;
            PrivateAddress = null;
            SubnetId = Guid.Empty;
            Transport = NetworkTransports.NetworkTransport_Default;
            FusionStreamUri = null;
            Username = String.Empty;
            Session = String.Empty;
            // Defaults to the current version, so a request that never sets RequestVersion is not
            // treated as legacy.
            RequestVersion = FeatureVersions.Current;
            SecurityToken = String.Empty;
            ClientCertificate = String.Empty;
        }
    }
}
