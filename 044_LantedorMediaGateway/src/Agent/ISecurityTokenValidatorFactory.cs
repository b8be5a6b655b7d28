using System.Threading.Tasks;
using Lantedor.Platform.Security.Utilities;
using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// It creates a ISecurityTokenValidator
    /// </summary>
    interface ISecurityTokenValidatorFactory
    {
        /// <summary>
        /// Creates a ISecurityTokenValidator
        /// </summary>
        /// <param name="trustedCertificatesManager">Object that can validate certificates</param>
        /// <returns>A ISecurityTokenValidator object</returns>
        Task<ISecurityTokenValidator> CreateAsync(ITrustedCertificatesManager trustedCertificatesManager);
    }
}
