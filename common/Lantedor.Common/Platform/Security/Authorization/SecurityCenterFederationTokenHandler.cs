using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using Lantedor.Security;

namespace Lantedor.Platform.Security.Authorization
{
    /// <summary>
    /// Takes the tokens another system issued for its streams (by their audience). Their issuers'
    /// certificates come from the federation's trust, which this system holds none of, so such a
    /// token is read and refused.
    /// </summary>
    public class SecurityCenterFederationTokenHandler : SecurityTokenHandler
    {
        private readonly List<FederationTokenDescriptor> m_descriptors;

        public SecurityCenterFederationTokenHandler(IEnumerable<FederationTokenDescriptor> descriptors)
        {
            m_descriptors = descriptors.ToList();
        }

        public override bool TryValidate(JsonWebSecurityToken token, out bool valid, out ClaimsIdentity identity, out string error)
        {
            valid = false;
            identity = null;
            error = null;
            if (!m_descriptors.Any(d => token.HasAudience(d.Audience)))
                return false;
            error = "The federated token's issuer " + token.Issuer + " is not trusted.";
            return true;
        }
    }
}
