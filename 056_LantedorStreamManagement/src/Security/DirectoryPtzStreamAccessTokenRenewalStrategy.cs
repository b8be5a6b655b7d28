/*
 * Obtains PTZ stream access tokens from the security manager of a directory proxy, reusing the
 * cached token of the base class until it is missing, expired or near expiry. Create returns a new
 * instance on the same proxy and entity.
 */
namespace Lantedor.StreamManagement.Security;

using System;
using System.Linq;
using System.Threading.Tasks;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;
using Lantedor.VideoSurveillance.Common.Security;
using Lantedor.VideoSurveillance.DataModel.Claims;

public class DirectoryPtzStreamAccessTokenRenewalStrategy : DirectoryTokenRenewalStrategy
{
    public DirectoryPtzStreamAccessTokenRenewalStrategy(Lantedor.Synergis.Common.Interfaces.DatastoreProxy.IDatastoreProxy proxy, Guid ptzAgentId) : base(proxy, ptzAgentId) { }
    public override ITokenRenewalStrategy Create() { return new DirectoryPtzStreamAccessTokenRenewalStrategy(m_proxy, m_entity); }
    protected override IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity) => new PtzStreamAccessTokenDescriptor();

    public override async Task<SecurityTokenResult> AcquireTokenAsync()
    {
        // Without a loaded system configuration no request is made and null is returned, leaving
        // any cached token untouched.
        if(m_proxy.EntityManager.SystemConfiguration == null)
            return null;

        if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
        {
            var request = new SecurityCenterAccessTokenRequest { TokenDescriptor = new PtzStreamAccessTokenDescriptor() };
            var response = await m_proxy.SecurityManager.ObtainTokensAsync(request);

            // A null response keeps the previous token. A failed one replaces it with an error
            // result carrying the description, and a successful one keeps only the first returned
            // token.
            if (response != null)
                m_token = response.Success
                    ? new SecurityTokenResult(response.Tokens.First().Token, response.ValidUntil)
                    : new SecurityTokenResult(response.ErrorDescription);
        }

        return m_token;
    }
}
