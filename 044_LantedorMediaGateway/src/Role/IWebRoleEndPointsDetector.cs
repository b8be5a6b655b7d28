using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Role
{
    /// <summary>
    /// Handle detection of web role IP address for host name resolution.
    /// </summary>
    public interface IWebRoleEndPointsDetector
    {
        /// <summary>
        /// Gets all addresses allowed to communicate.
        /// </summary>
        Task<AddressChangeEventArgs> GetAllowedAddressesAsync();
    }
}
