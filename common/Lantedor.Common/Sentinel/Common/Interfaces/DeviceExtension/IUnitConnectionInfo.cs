using System.Net;

namespace Lantedor.Sentinel.Common.Interfaces.DeviceExtension
{
    /// <summary>Where and how the Access Manager reaches a unit it enrolls or connects.</summary>
    public interface IUnitConnectionInfo
    {
        IPEndPoint EndPoint { get; set; }
    }
}
