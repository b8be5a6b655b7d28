/*
 * Carries the IP end point a device extension uses to reach its unit. The end point can be
 * replaced later and may be null, which ToString reports as a placeholder instead of throwing.
 */
using System.Net;
using Lantedor.Sentinel.Common.Interfaces.DeviceExtension;

namespace Lantedor.Synergis.Common.Interfaces.DeviceExtension
{
    /// <summary>Where a device extension reaches its unit.</summary>
    public class DeviceExtensionConnectionInfo : IUnitConnectionInfo
    {
        public DeviceExtensionConnectionInfo(IPEndPoint endPoint)
        {
            EndPoint = endPoint;
        }

        public IPEndPoint EndPoint { get; set; }

        public override string ToString()
        {
            return EndPoint?.ToString() ?? "<no end point>";
        }
    }
}
