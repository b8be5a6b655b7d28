using System;
using System.Security.Cryptography.X509Certificates;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Http Api Server
    /// </summary>
    interface IApiHttpServer : IDisposable
    {
        /// <summary>
        /// Gets the HTTP port exposed by the server
        /// </summary>
        int Port { get; }

        /// <summary>
        /// Gets the HTTPS port exposed by the server
        /// </summary>
        int SecurePort { get; }

        /// <summary>
        /// Initialize the server role member
        /// </summary>
        /// <param name="webRoleEndPointDetector">The detector of the allowed endpoints</param>
        /// <param name="incomingPort">The Http port</param>
        /// <param name="secureIncomingPort">The Https port</param>
        /// <param name="applicationPath">Value of the HTTP path.  The user URL should be something like http://server:port/applicationpath</param>
        /// <param name="certificate">The certificate used for the secure port</param>
        /// <param name="signalrMessageQueueCount">The maximum amount of pending SignalR messages within the message bus.</param>        
        void Initialize(IWebRoleEndPointsDetector webRoleEndPointDetector, int incomingPort, int secureIncomingPort, string applicationPath, X509Certificate2 certificate, int signalrMessageQueueCount);
    }
}
