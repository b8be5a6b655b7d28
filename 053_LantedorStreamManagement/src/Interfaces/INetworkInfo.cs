using System.Net;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface to access detailed information about a specific network.
    /// </summary>
    public interface INetworkInfo
    {
        /// <summary>
        /// Gets network end point seens from public side.
        /// </summary>
        IPEndPoint PublicIP { get; set; }

        /// <summary>
        /// Gets network end point seens from private side.
        /// </summary>
        IPEndPoint PrivateIP { get; set; }
    }
}
