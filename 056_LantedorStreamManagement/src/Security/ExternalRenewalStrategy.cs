/*
 * Holds a token supplied from outside through SetToken and hands it back on request, never
 * fetching or renewing anything itself. Create returns this same instance, so every consumer
 * shares the one token.
 */
namespace Lantedor.StreamManagement.Security;

using System;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.Common.Security;

public class ExternalRenewalStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
{
    public TimeSpan RenewalThreshold
    {
        get; set;
    }

    public string Token
    {
        get;
        private set;
    }

    public void Dispose()
    {
    }

    #region ITokenRenewalStrategyFactory Members

    public ITokenRenewalStrategy Create()
    {
        return this;
    }

    #endregion ITokenRenewalStrategyFactory Members

    public Task<SecurityTokenResult> AcquireTokenAsync()
    {
        // An unset or empty token yields null; otherwise the result is stamped as valid until the
        // current time. The lock keeps reads consistent with SetToken.
        lock(this)
            return Task.FromResult(string.IsNullOrEmpty(Token) ? null : new SecurityTokenResult(Token, DateTime.UtcNow));
    }

    public Task<SecurityTokenResult> AcquireTokenAsync(string token)
    {
        // The passed token is ignored; this behaves exactly like the parameterless overload.
        lock(this)
            return Task.FromResult(string.IsNullOrEmpty(Token) ? null : new SecurityTokenResult(Token, DateTime.UtcNow));
    }

    public Task ResetAsync()
    {
        return TaskEx.CompletedTask;
    }

    public void SetToken(string token)
    {
        lock(this)
            Token = token;
    }
}
