using System;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Detects addresses changes on the server's machine.
    /// </summary>
    public interface IWebRoleEndPointsDetector : IDisposable
    {
        /// <summary>
        /// An event that gets raised when our adapter's local address change 
        /// </summary>
        event EventHandler<AddressChangeEventArgs> AddressChangeDetected;

        /// <summary>
        /// Get all the allowed endpoints for this server.
        /// </summary>
        /// <returns>The allowed endpoints. IsChange will always be flalse.</returns>
        Task<AddressChangeEventArgs> GetAllowedAddressesAsync();
    }
}
