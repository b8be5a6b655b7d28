using System.Net;

namespace Lantedor.StreamManagement.Role.MulticastManagement
{
    /// <summary>Where the role starts handing out multicast addresses and ports.</summary>
    public class MulticastAllocationConfiguration
    {
        public MulticastAllocationConfiguration(IPEndPoint startMulticastEndPoint)
        {
            StartMulticastEndPoint = startMulticastEndPoint;
        }

        public IPEndPoint StartMulticastEndPoint { get; private set; }
    }
}
