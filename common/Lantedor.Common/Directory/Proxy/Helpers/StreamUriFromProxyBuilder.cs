// Written from its callers in 054 (the temporary video permission dialog builds a camera's stream collection from
// the proxy): the address of a camera's stream of a type, mode and use, read from the camera's streams on a network.
using System;
using System.Linq;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
using Lantedor.Synergis.Common.Interfaces.DatastoreProxy.Entities;

namespace Lantedor.Directory.Proxy.Helpers
{
    public class StreamUriFromProxyBuilder
    {
        private readonly IDatastoreProxy m_proxy;

        public StreamUriFromProxyBuilder(IDatastoreProxy proxy, Guid cameraGuid, Guid networkGuid)
        {
            m_proxy = proxy;
            CameraGuid = cameraGuid;
            NetworkGuid = networkGuid;
        }

        public Guid CameraGuid { get; }
        public Guid NetworkGuid { get; }

        /// <summary>The camera's first address of that type and mode for that use; null when it has none.</summary>
        public string GetStreamUri(Guid cameraGuid, Guid streamingType, StreamingMode mode, StreamUsage usage)
        {
            var camera = m_proxy.EntityManager.GetEntity<IBOCamera>(cameraGuid);
            return camera?.GetStreams(NetworkGuid, usage).Get(streamingType, mode).FirstOrDefault();
        }
    }
}
