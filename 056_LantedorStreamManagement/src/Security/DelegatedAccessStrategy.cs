/*
 * Caches a security token obtained by calling a supplied asynchronous delegate, and calls the
 * delegate again only when no token is held, the cached one has passed its expiry, or less than
 * RenewalThreshold remains. The class is its own factory: Create builds a fresh instance around
 * the same delegate, so each instance keeps a separate cache. ResetAsync clears the cache so the
 * next AcquireTokenAsync fetches anew.
 */
namespace Lantedor.StreamManagement.Security;

using System;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.Common.Security;

/// <summary>
/// Implements a token renewal strategy that acquire the token using a delegate function
/// </summary>
internal class DelegatedAccessStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
{
    private readonly Func<Task<SecurityTokenResult>> m_delegatedStrategy;
    private SecurityTokenResult m_token;

    public TimeSpan RenewalThreshold
    {
        get; set;
    }

    public string Token => m_token?.TokenString;

    public DelegatedAccessStrategy(Func<Task<SecurityTokenResult>> delegatedStrategy)
    {
        Guard.ArgumentNotNull(delegatedStrategy, nameof(delegatedStrategy));

        m_delegatedStrategy = delegatedStrategy;
    }

    public void Dispose()
    {
    }

    #region ITokenRenewalStrategyFactory Members

    public ITokenRenewalStrategy Create()
    {
        return new DelegatedAccessStrategy(m_delegatedStrategy);
    }

    #endregion ITokenRenewalStrategyFactory Members

    public async Task<SecurityTokenResult> AcquireTokenAsync()
    {
        // The checks short-circuit in order. For example, with a RenewalThreshold of 5 minutes and
        // a token valid for 3 more minutes, the expiring check triggers a new fetch.
        if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
        {
            m_token = await m_delegatedStrategy();
        }

        return m_token;
    }

    public Task<SecurityTokenResult> AcquireTokenAsync(string token)
    {
        throw new NotSupportedException();
    }

    public Task ResetAsync()
    {
        m_token = null;
        return TaskEx.CompletedTask;
    }

    private bool CheckExpiredToken()
    {
        if ((m_token?.ValidUntil ?? DateTime.UtcNow) > DateTime.UtcNow)
            return false;

        return true;
    }

    private bool CheckExpiringToken()
    {
        if ((m_token?.ValidUntil ?? DateTime.UtcNow) - DateTime.UtcNow >= RenewalThreshold)
            return false;

        return true;
    }

    private bool CheckNullToken()
    {
        if (m_token != null)
            return false;

        return true;
    }
}
