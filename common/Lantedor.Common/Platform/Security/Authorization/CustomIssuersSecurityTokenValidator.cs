/*
 * Validates raw JSON web tokens and turns them into claims identities. ResolveIdentity first
 * offers the token to each configured handler in order, and the first handler that claims it
 * decides the result. Only when no handler claims it is the token checked against the issuers
 * registered through SetCustomIssuer. That path runs the static Check (signature, then time
 * window), then the configured audience rule, then the optional proof callback. The issuer table
 * is shared between threads behind its own lock, and Dispose empties it, so later lookups find no
 * issuer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Lantedor.Platform.Security.Trust;
using Lantedor.Security;
using Lantedor.ServiceModel.Publishing;

namespace Lantedor.Platform.Security.Authorization
{
    /// <summary>
    /// Checks signed tokens: the handlers of its configuration first, then its own trusted issuers
    /// (the token's issuer known, its signature made with that issuer's certificate, now within
    /// its validity, an accepted audience when audiences are checked, and its proof claim matching
    /// the caller's certificate when it has one).
    /// </summary>
    public class CustomIssuersSecurityTokenValidator : IDisposable
    {
        private const string ProofClaimType = "lantedor://claims/proof";

        private readonly TrustManager m_trustManager;
        private readonly SecurityTokenHandlerConfigBuilder m_config;
        /// <summary>
        /// Issuer names are matched ignoring case; registering the same name again replaces the
        /// earlier issuer.
        /// </summary>
        private readonly Dictionary<string, TrustedIssuer> m_issuers = new Dictionary<string, TrustedIssuer>(StringComparer.OrdinalIgnoreCase);

        public CustomIssuersSecurityTokenValidator(TrustManager trustManager, SecurityTokenHandlerConfigBuilder config, string name)
        {
            m_trustManager = trustManager;
            m_config = config;
            Name = name;
        }

        public string Name { get; private set; }

        public void SetCustomIssuer(TrustedIssuer issuer)
        {
            lock (m_issuers)
                m_issuers[issuer.Name] = issuer;
        }

        public Task InitializeAsync()
        {
            // Nothing needs preparing, so the returned task is already complete.
            return Task.FromResult(true);
        }

        public SecurityTokenValidationResult ResolveIdentity(string rawToken)
        {
            // With no proof callback, the proof claim is never checked.
            return ResolveIdentity(rawToken, null);
        }

        public SecurityTokenValidationResult ResolveIdentity(string rawToken, Func<string, bool> proofCheck)
        {
            var token = JsonWebSecurityToken.Parse(rawToken);
            if (token == null)
                return new SecurityTokenValidationResult("The security token cannot be read.");

            foreach (var handler in m_config.TokenHandlers)
            {
                bool valid;
                ClaimsIdentity handled;
                string handlerError;
                // A handler that returns true has recognised the token, and its verdict is final
                // even when the token is invalid; false passes the token on to the next handler
                // and, at the end, to the issuer table.
                if (handler.TryValidate(token, out valid, out handled, out handlerError))
                    return valid ? SecurityTokenValidationResult.CreateSuccessResult(token, handled) : new SecurityTokenValidationResult(handlerError);
            }

            TrustedIssuer issuer;
            lock (m_issuers)
                m_issuers.TryGetValue(token.Issuer ?? string.Empty, out issuer);
            if (issuer == null)
                return new SecurityTokenValidationResult("The issuer " + token.Issuer + " is not trusted.");
            string error;
            if (!Check(token, issuer, out error))
                return new SecurityTokenValidationResult(error);
            // When audiences are checked, one audience shared with the allowed list is enough,
            // compared ignoring case; a token with no audiences fails.
            if (m_config.ValidateAudience && !token.Audiences.Any(a => m_config.AllowedAudiences.Any(allowed => string.Equals(allowed, a, StringComparison.OrdinalIgnoreCase))))
                return new SecurityTokenValidationResult("The token's audience is not accepted here.");
            var proof = token.Claims.FirstOrDefault(c => c.Type == ProofClaimType);
            // The proof is enforced only when the token carries the claim and the caller supplies
            // a callback; if either is missing, this step passes.
            if (proof != null && proofCheck != null && !proofCheck(proof.Value))
                return new SecurityTokenValidationResult("The caller does not hold the token's proof certificate.");
            // The identity's authentication type is this validator's Name.
            return SecurityTokenValidationResult.CreateSuccessResult(token, new ClaimsIdentity(token.Claims, Name));
        }

        /// <summary>Whether the token was signed by the issuer and holds now.</summary>
        internal static bool Check(JsonWebSecurityToken token, TrustedIssuer issuer, out string error)
        {
            error = null;
            // The signature is checked before the time window, so a token that fails both reports
            // the signature error.
            if (!token.VerifySignature(issuer.Certificate))
            {
                error = "The token's signature does not match its issuer's certificate.";
                return false;
            }
            var now = DateTime.UtcNow;
            // Both bounds are inclusive. The comparison ignores DateTime.Kind, so the bounds are
            // compared as if they were UTC.
            if (now < token.ValidFrom || now > token.ValidTo)
            {
                error = "The token is not valid now (valid from " + token.ValidFrom.ToString("o") + " to " + token.ValidTo.ToString("o") + ").";
                return false;
            }
            return true;
        }

        public void Dispose()
        {
            // Only the issuer table is emptied; nothing else is released.
            lock (m_issuers)
                m_issuers.Clear();
        }
    }
}
