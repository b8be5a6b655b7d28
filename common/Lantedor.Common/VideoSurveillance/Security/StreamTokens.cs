using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;
using Lantedor.Platform.Security.Claims;
using Lantedor.Platform.Security.Utilities;
using Lantedor.Security;

namespace Lantedor.VideoSurveillance.Common.Security
{
    /// <summary>A stream access token and the time it stops being valid, or why none could be had.</summary>
    public class SecurityTokenResult
    {
        public SecurityTokenResult(string tokenString, DateTime validUntil)
        {
            TokenString = tokenString;
            ValidUntil = validUntil;
        }

        /// <summary>A failed acquisition: no token, already expired.</summary>
        public SecurityTokenResult(string errorDescription)
        {
            ErrorDescription = errorDescription;
            ValidUntil = DateTime.MinValue;
        }

        public string TokenString { get; private set; }
        public DateTime ValidUntil { get; private set; }
        public string ErrorDescription { get; private set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(ErrorDescription) ? "token valid until " + ValidUntil.ToString("o") : "error: " + ErrorDescription;
        }
    }

    /// <summary>
    /// Asks a role for a token for an entity, in the Begin/End pattern; the request itself is the
    /// role's token service, given as a function.
    /// </summary>
    public class SecurityTokenRequester : IDisposable
    {
        private readonly Func<Guid, Task<SecurityTokenResult>> m_request;

        public SecurityTokenRequester(Func<Guid, Task<SecurityTokenResult>> request)
        {
            m_request = request ?? throw new ArgumentNullException(nameof(request));
        }

        /// <summary>Nothing is held: requests in progress end on their own.</summary>
        public void Dispose()
        {
        }

        public IAsyncResult BeginSecurityTokenRequest(Guid entityId, AsyncCallback callback, object state)
        {
            var completion = new TaskCompletionSource<SecurityTokenResult>(state);
            Task<SecurityTokenResult> request;
            try
            {
                request = m_request(entityId);
            }
            catch (Exception ex)
            {
                request = Task.FromException<SecurityTokenResult>(ex);
            }
            request.ContinueWith(t =>
            {
                if (t.IsFaulted) completion.SetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) completion.SetCanceled();
                else completion.SetResult(t.Result);
                callback?.Invoke(completion.Task);
            }, TaskContinuationOptions.ExecuteSynchronously);
            return completion.Task;
        }

        public SecurityTokenResult EndSecurityTokenRequest(IAsyncResult asyncResult)
        {
            return ((Task<SecurityTokenResult>)asyncResult).GetAwaiter().GetResult();
        }
    }
}

namespace Lantedor.VideoSurveillance.DataModel.Claims
{
    /// <summary>
    /// Tokens an agent issues itself for the media redirector on its own server: a JWT signed
    /// with the agent's certificate, for one entity, bound to a certificate the presenter must hold.
    /// </summary>
    public static class MediaRedirectorToken
    {
        public static readonly TimeSpan Lifetime = TimeSpan.FromHours(1);

        /// <summary>The audience of tokens meant for the redirector of an agent.</summary>
        public static string GetAudienceName(Guid agentId)
        {
            return "lantedor://MediaRedirector/" + agentId.ToString("D");
        }

        /// <param name="signingCertificate">Signs the token (needs its private key).</param>
        /// <param name="issuerId">The issuing agent.</param>
        /// <param name="entityId">The entity (camera) the token gives access to.</param>
        /// <param name="proofCertificate">The certificate the presenter must hold (its thumbprint is the token's proof).</param>
        /// <param name="audienceAgentId">The agent whose redirector accepts the token.</param>
        /// <param name="validTo">When the token expires (UTC).</param>
        public static string IssueToken(X509Certificate2 signingCertificate, Guid issuerId, Guid entityId, X509Certificate2 proofCertificate, Guid audienceAgentId, out DateTime validTo)
        {
            var now = DateTime.UtcNow;
            validTo = now + Lifetime;
            var claims = new List<Claim> { EntityAccessTokenRequest.CreateEntityClaim(entityId) };
            if (proofCertificate != null)
            {
                claims.Add(new Claim(ProofClaimType, proofCertificate.Thumbprint));
            }
            var token = new JsonWebSecurityToken("lantedor://Agent/" + issuerId.ToString("D"), new[] { GetAudienceName(audienceAgentId) }, now, validTo, claims);
            return token.Sign(signingCertificate);
        }

        /// <summary>The claim naming the certificate (thumbprint) a presenter must hold.</summary>
        public const string ProofClaimType = "lantedor://claims/proof";

        /// <summary>The issuer name of the tokens an agent or role issues (the tokens' "iss").</summary>
        public static string GetIssuerName(Guid issuerId)
        {
            return "lantedor://Agent/" + issuerId.ToString("D");
        }

        /// <summary>The server the token lets redirect (its entity claim); Guid.Empty when it names none.</summary>
        public static Guid GetSourceServerFromClaims(ClaimsIdentity identity)
        {
            var claim = identity == null ? null : identity.FindFirst(EntityAccessTokenRequest.EntityClaimType);
            Guid id;
            return claim != null && Guid.TryParse(claim.Value, out id) ? id : Guid.Empty;
        }

        /// <summary>The server the token was issued for (its redirector audience); Guid.Empty when it has none.</summary>
        public static Guid GetDestinationServerFromToken(Lantedor.Security.JsonWebSecurityToken token)
        {
            var prefix = GetAudienceName(Guid.Empty).Substring(0, GetAudienceName(Guid.Empty).Length - Guid.Empty.ToString("D").Length);
            var audience = token.Audiences.FirstOrDefault(a => a.StartsWith(prefix, StringComparison.OrdinalIgnoreCase));
            Guid id;
            return audience != null && Guid.TryParse(audience.Substring(prefix.Length), out id) ? id : Guid.Empty;
        }
    }

    /// <summary>The audiences of stream tokens.</summary>
    public static class FusionStreamAudience
    {
        public const string MediaAccessToken = "lantedor://MediaAccess";
        public const string FusionStream = "lantedor://FusionStream";
        public const string PtzAggregateStream = "lantedor://PtzAggregateStream";
        public const string MediaAnnounce = "lantedor://MediaAnnounce";
    }

    /// <summary>
    /// The media access token: which stream kinds (live, playback, export, PTZ, audio, overlay)
    /// its holder may open, and who the holder is.
    /// </summary>
    public sealed class MediaAccessTokenDescriptor : IAccessTokenDescriptor
    {
        public static readonly MediaAccessTokenDescriptor Instance = new MediaAccessTokenDescriptor();

        public static readonly PrivilegedClaimDefinition Live = new PrivilegedClaimDefinition("Live", new Guid("8c1e2f60-4a3b-4f7e-9d11-6b0c5a200001"));
        public static readonly PrivilegedClaimDefinition Playback = new PrivilegedClaimDefinition("Playback", new Guid("8c1e2f60-4a3b-4f7e-9d11-6b0c5a200002"));
        public static readonly PrivilegedClaimDefinition Export = new PrivilegedClaimDefinition("Export", new Guid("8c1e2f60-4a3b-4f7e-9d11-6b0c5a200003"));
        public static readonly PrivilegedClaimDefinition Ptz = new PrivilegedClaimDefinition("Ptz", new Guid("8c1e2f60-4a3b-4f7e-9d11-6b0c5a200004"));
        public static readonly PrivilegedClaimDefinition Audio = new PrivilegedClaimDefinition("Audio", new Guid("8c1e2f60-4a3b-4f7e-9d11-6b0c5a200005"));
        public static readonly PrivilegedClaimDefinition Overlay = new PrivilegedClaimDefinition("Overlay", new Guid("8c1e2f60-4a3b-4f7e-9d11-6b0c5a200006"));

        /// <summary>Holds every stream privilege at once.</summary>
        public static readonly PrivilegedClaimDefinition AllStreams = new PrivilegedClaimDefinition("AllStreams", new Guid("8c1e2f60-4a3b-4f7e-9d11-6b0c5a2000ff"));

        public static readonly ClaimDefinition<string> Username = new ClaimDefinition<string>("lantedor://claims/username");
        public static readonly ClaimDefinition<Guid> UserEntityId = new ClaimDefinition<Guid>("lantedor://claims/userid");
        public static readonly ClaimDefinition<byte> ViewingLevel = new ClaimDefinition<byte>("lantedor://claims/viewinglevel");

        private static readonly PrivilegedClaimDefinition[] s_streamPrivileges = { Live, Playback, Export, Ptz, Audio, Overlay };

        private MediaAccessTokenDescriptor()
        {
        }

        public string Audience
        {
            get { return FusionStreamAudience.MediaAccessToken; }
        }

        /// <summary>
        /// The identity's claims with AllStreams expanded into each stream privilege, so each
        /// privilege can be checked on its own.
        /// </summary>
        /// <summary>Federated media tokens: those another system's directory issues for its streams.</summary>
        public static readonly Lantedor.Platform.Security.Authorization.FederationTokenDescriptor FederationTokenHandler =
            new Lantedor.Platform.Security.Authorization.FederationTokenDescriptor(FusionStreamAudience.MediaAccessToken);

        /// <summary>The claim naming the server a full-privileged federated token lets redirect.</summary>
        public const string RedirectorServerIdClaimType = "lantedor://claims/redirectorserver";

        /// <summary>A token of this role around another system's token, for a redirecting server (bound to its certificate when given).</summary>
        public static string CreateFullPrivilegedFederatedToken(string federatedToken, Guid entityId, DateTime validFrom, DateTime validTo, Guid redirectorServerId,
            X509Certificate2 proofCertificate, X509Certificate2 signingCertificate, Guid issuerId)
        {
            var claims = new List<Claim>
            {
                EntityAccessTokenRequest.CreateEntityClaim(entityId),
                new Claim(EntityAccessTokenRequest.AuthorizedEntityClaimType, entityId.ToString("D")),
                new Claim(RedirectorServerIdClaimType, redirectorServerId.ToString("D")),
                new Claim(Lantedor.Platform.Security.Authorization.FederatedTokenClaims.FederatedTokenClaimType, federatedToken ?? string.Empty),
                AllStreams.CreateClaim(),
            };
            if (proofCertificate != null)
                claims.Add(new Claim(MediaRedirectorToken.ProofClaimType, proofCertificate.Thumbprint));
            return new Lantedor.Security.JsonWebSecurityToken(MediaRedirectorToken.GetIssuerName(issuerId), new[] { FusionStreamAudience.MediaAccessToken }, validFrom, validTo, claims).Sign(signingCertificate);
        }

        /// <summary>A token of this role around another system's token, for a client: the client's own claims go with it.</summary>
        public static string CreateClientFederatedToken(string federatedToken, Guid entityId, DateTime validFrom, DateTime validTo, ClaimsIdentity requestor,
            X509Certificate2 signingCertificate, Guid issuerId)
        {
            var claims = new List<Claim>((requestor?.Claims ?? new Claim[0]).Where(c => c.Type != EntityAccessTokenRequest.AuthorizedEntityClaimType))
            {
                new Claim(EntityAccessTokenRequest.AuthorizedEntityClaimType, entityId.ToString("D")),
                new Claim(Lantedor.Platform.Security.Authorization.FederatedTokenClaims.FederatedTokenClaimType, federatedToken ?? string.Empty),
            };
            return new Lantedor.Security.JsonWebSecurityToken(MediaRedirectorToken.GetIssuerName(issuerId), new[] { FusionStreamAudience.MediaAccessToken }, validFrom, validTo, claims).Sign(signingCertificate);
        }

        public static ClaimsIdentity CreateEffectiveClaims(ClaimsIdentity identity)
        {
            var effective = new ClaimsIdentity(identity?.Claims ?? new Claim[0], identity?.AuthenticationType);
            if (AllStreams.IsGranted(identity))
            {
                foreach (var privilege in s_streamPrivileges)
                {
                    if (!privilege.IsGranted(effective))
                    {
                        effective.AddClaim(privilege.CreateClaim());
                    }
                }
            }
            return effective;
        }
    }

    /// <summary>The token an agent needs to announce its streams to the media router.</summary>
    public sealed class MediaAnnounceTokenDescriptor : IAccessTokenDescriptor
    {
        public MediaAnnounceTokenDescriptor(Guid agentId)
        {
            AgentId = agentId;
        }

        public Guid AgentId { get; private set; }

        public string Audience
        {
            get { return FusionStreamAudience.MediaAnnounce; }
        }
    }

    /// <summary>The token that opens the streams of one fusion stream.</summary>
    public sealed class FusionStreamAccessTokenDescriptor : IAccessTokenDescriptor
    {
        public FusionStreamAccessTokenDescriptor(Guid fusionStreamId)
        {
            FusionStreamId = fusionStreamId;
        }

        public Guid FusionStreamId { get; private set; }

        public string Audience
        {
            get { return FusionStreamAudience.FusionStream; }
        }
    }

    /// <summary>The token of the PTZ agent for the aggregated PTZ stream.</summary>
    public sealed class PtzStreamAccessTokenDescriptor : IAccessTokenDescriptor
    {
        /// <summary>Federated PTZ tokens: those another system's directory issues for its PTZ streams.</summary>
        public static readonly Lantedor.Platform.Security.Authorization.FederationTokenDescriptor FederationTokenHandler =
            new Lantedor.Platform.Security.Authorization.FederationTokenDescriptor(FusionStreamAudience.PtzAggregateStream);

        /// <summary>A token of this role around another system's PTZ token, with the requestor's claims.</summary>
        public static string CreateFederatedToken(ClaimsIdentity requestor, string federatedToken, DateTime validFrom, DateTime validTo, X509Certificate2 signingCertificate, Guid issuerId)
        {
            var claims = new List<Claim>(requestor?.Claims ?? new Claim[0])
            {
                new Claim(Lantedor.Platform.Security.Authorization.FederatedTokenClaims.FederatedTokenClaimType, federatedToken ?? string.Empty),
            };
            return new Lantedor.Security.JsonWebSecurityToken(MediaRedirectorToken.GetIssuerName(issuerId), new[] { FusionStreamAudience.PtzAggregateStream }, validFrom, validTo, claims).Sign(signingCertificate);
        }

        public string Audience
        {
            get { return FusionStreamAudience.PtzAggregateStream; }
        }
    }
}
