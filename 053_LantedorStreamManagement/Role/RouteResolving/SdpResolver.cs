using System.Linq;
using Lantedor.Net.Streaming.Sdp;
using Lantedor.StreamManagement.Interfaces;
using Lantedor.StreamManagement.Role.DataLayer;
using Lantedor.StreamManagement.Role.RouteResolving.StreamRouting;

namespace Lantedor.StreamManagement.Role.RouteResolving
{
    /// <summary>
    /// The session description a consumer is given for a route: the description its source
    /// announced (read when the route was resolved, else from the stored source).
    /// </summary>
    internal class SdpResolver : ISdpResolver
    {
        private readonly IDataAccess m_dataAccess;

        public SdpResolver(IDataAccess dataAccess)
        {
            m_dataAccess = dataAccess;
        }

        public SessionDescriptor ResolveSdp(IStreamRoute streamRoute)
        {
            var source = streamRoute.Nodes.OfType<StreamSourceNode>().FirstOrDefault();
            if (source == null)
                throw new System.InvalidOperationException("The route has no stream source.");
            if (source.Sdp != null)
                return source.Sdp;
            var stored = m_dataAccess.StreamSource.Get(source.Source);
            if (stored == null)
                throw new StreamNotFoundException(source.Source);
            return SessionDescriptor.Parse(stored.Sdp);
        }
    }
}
