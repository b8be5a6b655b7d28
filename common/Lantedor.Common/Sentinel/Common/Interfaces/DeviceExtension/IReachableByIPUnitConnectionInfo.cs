using System.Collections.Generic;

namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>A unit reached over IP, at one of its addresses (an IP address or a host name).</summary>
    public interface IReachableByIPUnitConnectionInfo : IUnitConnectionInfo
    {
        IList<ReachableByIPUnitConnectionInfo.AddressInfo> Addresses { get; }
    }
}
