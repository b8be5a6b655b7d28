using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Media.Gateway.Utility;
using Lantedor.Platform.Common.WebTokenIssuer;
using Lantedor.Platform.Security;
using Lantedor.Platform.Security.Trust;
using Lantedor.Platform.Security.Utilities;
using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.Media.Gateway.Agent
{
    internal class SecurityTokenValidatorFactory : ISecurityTokenValidatorFactory
    {
        public async Task<ISecurityTokenValidator> CreateAsync(ITrustedCertificatesManager trustedCertificatesManager)
        {
            var configBuilder = new SecurityTokenHandlerConfigBuilder();
            configBuilder.AllowedAudiences.Add("lantedor://WebToken");

            var validator = new ServiceModelSecurityTokenValidator(trustedCertificatesManager, configBuilder, "MediaGateway");
            await validator.InitializeAsync();
            return validator;
        }
    }
}
