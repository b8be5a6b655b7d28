// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
using System;
using Lantedor.Sentinel.Common.Config.Enumerations;

namespace Lantedor.StreamManagement.Agent.Configuration
{
    /// <summary>Where a redirector reads a stream: its URI, the transport, and the credentials the source asks for.</summary>
    public class StreamInput
    {
        public StreamInput(string uri, NetworkTransports transport)
            : this(uri, transport, null, null, DateTime.MinValue)
        {
        }

        public StreamInput(string uri, NetworkTransports transport, string certificate, string securityToken, DateTime securityTokenValidity)
        {
            Uri = uri;
            Transport = transport;
            Certificate = certificate;
            SecurityToken = securityToken;
            SecurityTokenValidity = securityTokenValidity;
        }

        public string Uri { get; private set; }
        public NetworkTransports Transport { get; private set; }
        public string Certificate { get; private set; }
        public string SecurityToken { get; private set; }
        public DateTime SecurityTokenValidity { get; private set; }
    }
}
