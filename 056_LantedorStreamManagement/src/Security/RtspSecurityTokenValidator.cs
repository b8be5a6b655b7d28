/*
 * Checks the security token header of an incoming RTSP request and decides whether the request may
 * proceed, returning either a success result with the token and identity or a failure result with
 * a reason. The token is resolved through the supplied validator, with proof-of-possession checked
 * against the client certificate of the request. The token audience then selects the rule applied:
 * media redirector tokens pass directly, and PTZ aggregate tokens need a PTZ stream. Other tokens
 * need the stream's collection authorized, and then either a live or playback FusionStream, or
 * media access claims matching the stream mode and media type. On success, security information is
 * attached to the request, except for PTZ aggregate tokens. Instances are reference counted.
 */
namespace Lantedor.StreamManagement.Security;

using System;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Net.Streaming.Rtsp.Message;
using Lantedor.Net.Streaming.Rtsp.Server;
using Lantedor.Platform.Security.Claims;
using Lantedor.Platform.Security.Utilities;
using Lantedor.Security;
using Lantedor.VideoSurveillance.Common;
using Lantedor.VideoSurveillance.DataModel.Claims;
using Sentinel.Common.Config.Enumerations;
using Synergis.Common.Enumerations;
using SecurityTokenValidationResult = Lantedor.Security.SecurityTokenValidationResult;

public class RtspSecurityTokenValidator : IRtspSecurityTokenValidator
{
    private readonly ILogger Logger;
    private readonly Guid m_applicationId;
    private bool m_isDisposed;
    private readonly ISecurityTokenValidator m_tokenValidator;
    /// <summary>
    /// Starts at one for the creator; each IncreaseRefCount adds a holder and each Dispose removes
    /// one.
    /// </summary>
    private long m_refCount = 1;

    public string LocatorCertificate { get; private set; }

    public RtspSecurityTokenValidator(Guid applicationId, ISecurityTokenValidator tokenValidator, string locatorCertificate)
    {
        m_applicationId = applicationId;
        m_tokenValidator = tokenValidator;
        LocatorCertificate = locatorCertificate;
        Logger = GlobalLogManager.CreateInstanceLogger(this);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected void Dispose(bool disposing)
    {
        // Only the call that brings the count to zero releases the logger and inner validator;
        // earlier calls just decrement. Example: after one IncreaseRefCount the count is 2, so the
        // first Dispose leaves it at 1 and the second frees the resources.
        if (!m_isDisposed && Interlocked.Decrement(ref m_refCount) == 0)
        {
            if (disposing)
            {
                Logger.Dispose();
                m_tokenValidator.Dispose();
            }

            m_isDisposed = true;
        }
    }

    ~RtspSecurityTokenValidator()
    {
        Dispose(false);
    }

    public void IncreaseRefCount()
    {
        Interlocked.Increment(ref m_refCount);
    }

    #region IRtspSecurityTokenValidator Members

    public SecurityTokenValidationResult ValidateSecurityToken(Lantedor.Net.Streaming.Rtsp.RtspRequest request)
    {
        string securityToken = (request.Header.GetHeaderField(Lantedor.Net.Streaming.Rtsp.Header.RtspHeaderSecurityToken.HeaderName) as RtspHeaderSecurityToken)?.ValueDecoded;

        if (string.IsNullOrEmpty(securityToken))
            return new SecurityTokenValidationResult("Security token header not found");

        try
        {
            string clientCertificate = request.ClientCertificate;
            // The proof callback returns true only when a base64 client certificate was presented
            // and it matches the proof the token requires. With no certificate, the callback
            // returns false.
            var result = m_tokenValidator.ResolveIdentity(securityToken, (requiredProof) => { return !string.IsNullOrEmpty(clientCertificate) && SecurityTokenValidator.IsMatch(new X509Certificate2(Convert.FromBase64String(clientCertificate)), requiredProof); });

            if (!result.Success)
            {
                Logger.TraceWarning("Error validating security token {1}: {0}", result.Error, m_applicationId);
                return new SecurityTokenValidationResult(result.Error);
            }

            // Audience checks run in a fixed order, and a redirector token for this application is
            // accepted before the URL is even parsed.
            if (result.UserToken.HasAudience(MediaRedirectorToken.GetAudienceName(m_applicationId)))
            {
                request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo);

                return SecurityTokenValidationResult.CreateSuccessResult((JsonWebSecurityToken)result.UserToken, result.UserIdentity);
            }

            var streamUri = FusionStreamUriBuilder.Create(request.Url.ToString()).Build();

            if (result.UserToken.HasAudience(FusionStreamAudience.PtzAggregateStream))
            {
                // A PTZ aggregate token is accepted without the collection check below and without
                // attaching security information.
                if (streamUri.Path.StreamingMode != StreamingMode.Ptz)
                {
                    Logger.TraceWarning("Error validating security token : Invalid streaming mode for ptz stream");
                    return new SecurityTokenValidationResult("Invalid streaming mode claim");
                }

                return SecurityTokenValidationResult.CreateSuccessResult((JsonWebSecurityToken)result.UserToken, result.UserIdentity);
            }

            // Every audience checked from here on requires the identity to be authorized for the
            // collection named in the stream URL.
            if (!EntityAccessTokenRequest.IsEntityAuthorized(result.UserIdentity, streamUri.Path.CollectionId))
            {
                Logger.TraceWarning("Error validating security token {0}: Invalid collection claim", m_applicationId);
                return new SecurityTokenValidationResult("Invalid collection claim");
            }

            if (result.UserToken.HasAudience(FusionStreamAudience.FusionStream))
            {
                if (streamUri.Path.StreamingMode is StreamingMode.Live or StreamingMode.Playback)
                {
                    request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo);

                    return SecurityTokenValidationResult.CreateSuccessResult((JsonWebSecurityToken)result.UserToken, result.UserIdentity);
                }

                return new SecurityTokenValidationResult("Invalid FusionStream claim");
            }

            // A token with none of the four recognised audiences is rejected, and its audiences
            // are logged.
            if (!result.UserToken.HasAudience(FusionStreamAudience.MediaAccessToken))
            {
                Logger.Warning?.Trace("Error validating security token : Unknown token audience " + result.UserToken.GetAudiences().StringJoin("; "));
                return new SecurityTokenValidationResult("Unknown token audience");
            }

            var streamClaims = new System.Collections.Generic.List<PrivilegedClaimDefinition>();

            // Export media in playback mode needs the export claim instead of the playback claim;
            // other modes add no mode claim.
            switch (streamUri.Path.StreamingMode)
            {
                case StreamingMode.Live: streamClaims.Add(MediaAccessTokenDescriptor.Live); break;
                case StreamingMode.Playback: streamClaims.Add(streamUri.Path.MediaType == StreamingType.Export ? MediaAccessTokenDescriptor.Export : MediaAccessTokenDescriptor.Playback); break;
                case StreamingMode.Ptz: streamClaims.Add(MediaAccessTokenDescriptor.Ptz); break;
            }

            // Audio and overlay claims are required only on stream URLs at or above the
            // FusionStream feature version.
            if (streamUri.Path.Version >= FeatureVersions.FusionStreamVersion)
            {
                if (StreamingType.IsAudio(streamUri.Path.MediaType))
                {
                    // Media type is Audio
                    streamClaims.Add(MediaAccessTokenDescriptor.Audio);
                }
                else if (StreamingType.IsOverlayStream(streamUri.Path.MediaType))
                {
                    // Media type is Overlay
                    streamClaims.Add(MediaAccessTokenDescriptor.Overlay);
                }
            }

            ClaimsIdentity effectiveClaims = MediaAccessTokenDescriptor.CreateEffectiveClaims(result.UserIdentity);
            // Every collected claim must be granted by the effective claims; a single missing one
            // rejects the request.
            if (streamClaims.Any(x => !x.IsGranted(effectiveClaims)))
            {
                Logger.TraceWarning("Error validating security token {0}: Invalid streaming mode claim", m_applicationId);
                return new SecurityTokenValidationResult("Invalid streaming mode claim");
            }

            bool usernameFound = MediaAccessTokenDescriptor.Username.TryGetValue(result.UserIdentity, out string userName);
            bool userIdFound = MediaAccessTokenDescriptor.UserEntityId.TryGetValue(result.UserIdentity, out Guid userId);
            bool viewingLevelFound = MediaAccessTokenDescriptor.ViewingLevel.TryGetValue(result.UserIdentity, out byte viewingLevel);

            // Missing claims fall back to an empty user id, the name "<Unknown>" and a viewing
            // level of 0.
            request.SecurityInformation = new RtspMessageSecurityInformation(securityToken, result.UserToken.ValidTo, userIdFound ? userId : Guid.Empty, usernameFound ? userName : "<Unknown>", viewingLevelFound? viewingLevel : (byte)0);

            return SecurityTokenValidationResult.CreateSuccessResult((JsonWebSecurityToken)result.UserToken, result.UserIdentity);
        }
        catch (Exception ex)
        {
            Logger.TraceWarning(ex, "Error validating security token {0}", m_applicationId);

            // Any exception, including a malformed certificate or stream URL, becomes a failure
            // result carrying the exception instead of propagating.
            return new SecurityTokenValidationResult(ex);
        }
    }

    #endregion IRtspSecurityTokenValidator Members
}
