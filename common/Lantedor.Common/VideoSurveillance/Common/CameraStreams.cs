using System;
using System.Collections.Generic;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;

namespace Lantedor.VideoSurveillance.Common
{
    /// <summary>The streams of a camera for one network and usage: the address of each, by media type (a StreamingType Guid) and mode.</summary>
    public class CameraStreams
    {
        private readonly List<KeyValuePair<Guid, KeyValuePair<StreamingMode, string>>> m_streams = new List<KeyValuePair<Guid, KeyValuePair<StreamingMode, string>>>();

        public void Add(Guid type, StreamingMode mode, string address)
        {
            m_streams.Add(new KeyValuePair<Guid, KeyValuePair<StreamingMode, string>>(type, new KeyValuePair<StreamingMode, string>(mode, address)));
        }

        /// <summary>The addresses of the given type and mode; <see cref="StreamingMode.Unknown"/> matches every mode.</summary>
        public IEnumerable<string> Get(Guid type, StreamingMode mode)
        {
            return m_streams.Where(s => s.Key == type && (mode == StreamingMode.Unknown || s.Value.Key == mode)).Select(s => s.Value.Value).ToList();
        }

        /// <summary>Replaces these streams with the other's.</summary>
        public void OverrideWith(CameraStreams other)
        {
            m_streams.Clear();
            if (other != null)
                m_streams.AddRange(other.m_streams);
        }

        public CameraStreams()
        {
        }

        /// <summary>The streams of a camera whose addresses the builder reads from the proxy.</summary>
        public CameraStreams(Guid cameraGuid, Lantedor.Directory.Proxy.Helpers.StreamUriFromProxyBuilder uriBuilder)
        {
            CameraGuid = cameraGuid;
            m_uriBuilder = uriBuilder;
        }

        private readonly Lantedor.Directory.Proxy.Helpers.StreamUriFromProxyBuilder m_uriBuilder;

        public Guid CameraGuid { get; }

        /// <summary>Adds the camera's stream of that type and mode for that use, when the builder finds its address.</summary>
        public void Add(Guid cameraGuid, Guid type, StreamingMode mode, StreamUsage usage)
        {
            string address = m_uriBuilder?.GetStreamUri(cameraGuid, type, mode, usage);
            if (address != null)
                Add(type, mode, address);
        }
    }
}
