/*
 * A token handler that claims only tokens from its one configured issuer that carry a
 * federated-token claim, and validates them with the same signature and time check the custom
 * issuer validator uses. Returning false leaves the token to later handlers or to that validator's
 * issuer table; returning true makes valid, identity and error the final verdict.
 */
using System;
using System.Security.Claims;
using Lantedor.Platform.Security.Trust;
using Lantedor.Security;

namespace Lantedor.Platform.Security.Authorization
{
    /// <summary>
    /// Takes the tokens this role issued around a federated token (adjusted tokens): those signed
    /// by the role's own issuer, checked against its certificate and validity.
    /// </summary>
    public class SecurityCenterFederationAdjustmentsTokenHandler : SecurityTokenHandler
    {
        private readonly TrustedIssuer m_issuer;

        public SecurityCenterFederationAdjustmentsTokenHandler(TrustedIssuer issuer)
        {
            m_issuer = issuer;
        }

        public override bool TryValidate(JsonWebSecurityToken token, out bool valid, out ClaimsIdentity identity, out string error)
        {
            valid = false;
            identity = null;
            error = null;
            // Any mismatch, including a missing issuer, an issuer name that differs ignoring case,
            // or a token without claims, declines the token rather than rejecting it.
            if (m_issuer == null || !string.Equals(token.Issuer, m_issuer.Name, StringComparison.OrdinalIgnoreCase) || token.Claims.Count == 0
                || !token.Claims.GetEnumerator().MoveNext() || !HasFederatedToken(token))
                return false;
            valid = CustomIssuersSecurityTokenValidator.Check(token, m_issuer, out error);
            // The identity's authentication type is "Federation"; on a failed check the identity
            // stays null and Check has filled in the error.
            identity = valid ? new ClaimsIdentity(token.Claims, "Federation") : null;
            return true;
        }

        private static bool HasFederatedToken(JsonWebSecurityToken token)
        {
            foreach (var claim in token.Claims)
                if (claim.Type == FederatedTokenClaims.FederatedTokenClaimType)
                    return true;
            return false;
        }
    }
}
