using System;
using System.Collections.Generic;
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
    public class SecurityTokenRequester
    {
        private readonly Func<Guid, Task<SecurityTokenResult>> m_request;

        public SecurityTokenRequester(Func<Guid, Task<SecurityTokenResult>> request)
        {
            m_request = request ?? throw new ArgumentNullException(nameof(request));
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
        public string Audience
        {
            get { return FusionStreamAudience.PtzAggregateStream; }
        }
    }
}
