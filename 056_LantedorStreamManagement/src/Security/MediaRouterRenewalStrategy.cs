/*
 * Renews a media router stream token over RTSP. The public factory only stores the stream URL,
 * starting token, expiry and certificates. Each Create builds a separate instance with its own
 * RTSP client and token cache seeded from these values. When the cached token is expired or within
 * RenewalThreshold of expiry, the instance sends a GetParam request for "SecurityToken" carrying
 * the current token and replaces the cache from the response headers. Instances own their RTSP
 * client and logger and release them on Dispose.
 */
namespace Lantedor.StreamManagement.Security;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming.Rtsp;
using Lantedor.Net.Streaming.Rtsp.Client;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.Common.Security;

public class MediaRouterRenewalStrategy : ITokenRenewalStrategyFactory
{
    public string StreamUrl { get; }
    public string OriginalToken { get; }
    public DateTime ValidUntil { get; }
    public string ServerCertificate { get; }
    public string ClientCertificate { get; }

    public MediaRouterRenewalStrategy(string streamUrl, string originalToken, DateTime validUntil, string serverCertificate, string clientCertificate)
    {
        StreamUrl = streamUrl;
        OriginalToken = originalToken;
        ValidUntil = validUntil;
        ServerCertificate = serverCertificate;
        ClientCertificate = clientCertificate;
    }

    #region ITokenRenewalStrategyFactory Members

    public ITokenRenewalStrategy Create()
    {
        return new MediaRouterRenewalStrategyInstance(StreamUrl, OriginalToken, ValidUntil, ServerCertificate, ClientCertificate);
    }

    #endregion ITokenRenewalStrategyFactory Members
}

internal class MediaRouterRenewalStrategyInstance : ITokenRenewalStrategy
{
    private readonly ILogger Logger;
    private readonly RtspClient m_rtspClient;
    private readonly string m_streamUrl;
    private bool m_isDisposed;
    private SecurityTokenResult m_token;

    public TimeSpan RenewalThreshold { get; set; }

    public string Token => m_token.TokenString;

    public MediaRouterRenewalStrategyInstance(string streamUrl, string originalToken, DateTime validUntil, string serverCertificate, string clientCertificate)
    {
        Logger = GlobalLogManager.CreateInstanceLogger(this);
        m_streamUrl = streamUrl;

        m_token = new SecurityTokenResult(originalToken, validUntil);

        m_rtspClient = new RtspClient("SecurityTokenRequester", null, null, null, 0);
        m_rtspClient.ServerCertificate = serverCertificate;
        m_rtspClient.ClientCertificate = clientCertificate;
        Logger.Assert(serverCertificate != null, " MediaRouterRenewalStrategy received a null Server Certificate");
    }

    public void Dispose()
    {
        // The flag makes repeated Dispose calls harmless.
        if (!m_isDisposed)
        {
            m_rtspClient.Dispose();
            Logger.Dispose();
            m_isDisposed = true;
        }
    }

    #region ITokenRenewalStrategy Members

    public async Task<SecurityTokenResult> AcquireTokenAsync()
    {
        if (CheckExpiredToken() || CheckExpiringToken())
        {
            // Renewal presents the currently cached token to the server.
            return await AcquireTokenAsync(m_token.TokenString);
        }
        return m_token;
    }

    public async Task<SecurityTokenResult> AcquireTokenAsync(string newToken)
    {
        // The expiry test is repeated, so a direct call with a still-fresh cache returns the
        // cached token without contacting the server, and the passed token is then unused.
        if (CheckExpiredToken() || CheckExpiringToken())
        {
            var headers = new List<RtspHeaderField>();
            headers.Add(new RtspHeaderSecurityToken(newToken));

            var status = await Task<RtspRequestStatus>.Factory.FromAsync(m_rtspClient.BeginGetParam(RtspUrl.Parse(m_streamUrl), string.Empty, "text/plain", "SecurityToken", headers, null, null), m_rtspClient.EndGetParam);

            if (status.IsSuccess)
            {
                var tokenstr = string.Empty;
                // Missing headers in a successful reply give an empty token string and a validity
                // of DateTime.MaxValue, so such a token is never considered expiring again.
                var tokenvalidity = DateTime.MaxValue;
                if (status.Response.Header.GetHeaderField(RtspHeaderSecurityToken.HeaderName) is RtspHeaderSecurityToken tok)
                    tokenstr = tok.ValueDecoded;

                if (status.Response.Header.GetHeaderField(RtspHeaderSecurityTokenValidity.HeaderName) is RtspHeaderSecurityTokenValidity v)
                    tokenvalidity = v.ValidUntil;

                m_token = new SecurityTokenResult(tokenstr, tokenvalidity);
            }
            // The connection is closed after each completed request, whether or not it succeeded.
            // A failed status leaves the old token in place.
            m_rtspClient.Disconnect();
        }
        return m_token;
    }

    public Task ResetAsync()
    {
        return TaskEx.CompletedTask;
    }

    #endregion ITokenRenewalStrategy Members

    private bool CheckExpiredToken()
    {
        if ((m_token?.ValidUntil ?? DateTime.UtcNow) > DateTime.UtcNow)
            return false;

        return true;
    }

    private bool CheckExpiringToken()
    {
        // Example: with a RenewalThreshold of 30 seconds and ValidUntil 20 seconds ahead, the
        // difference is below the threshold, so renewal starts.
        if ((m_token?.ValidUntil ?? DateTime.UtcNow) - DateTime.UtcNow >= RenewalThreshold)
            return false;

        return true;
    }
}
