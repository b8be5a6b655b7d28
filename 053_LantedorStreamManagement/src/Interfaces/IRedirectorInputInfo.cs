using Lantedor.Net.Streaming;
using Lantedor.Sentinel.Common.Config.Enumerations;
using System;
using System.Net;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Used to retrieve the input of a redirector agent
    /// </summary>
    public interface IRedirectorInputInfo
    {
        /// <summary>
        /// Gets transport type that agent uses to receive the video
        /// </summary>
        NetworkTransports Transport { get; }

        /// <summary>
        /// Gets Fusion uri
        /// </summary>
        IFusionStreamUri FusionStreamUri { get; }

        /// <summary>
        /// Gets multicast address (null unless transport is multicast)
        /// </summary>
        IPEndPoint MulticastAddress { get; }

        /// <summary>
        /// Gets stream owner token
        /// </summary>
        string SecurityToken { get; }

        /// <summary>
        /// Gets validity of the security token,
        /// </summary>
        DateTime SecurityTokenValidity { get; }

        /// <summary>
        /// Gets certificate required to validate the token
        /// </summary>
        string Certificate { get; }
    }
}
