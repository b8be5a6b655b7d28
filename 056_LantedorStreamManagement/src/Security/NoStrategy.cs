/*
 * Stands for a stream that needs no token. Every acquisition returns an empty token string valid
 * until DateTime.MaxValue, while Token stays null. Nothing is cached, so ResetAsync has nothing to
 * do, and Create returns a new instance with no shared state.
 */
namespace Lantedor.StreamManagement.Security;

using System;
using System.Threading.Tasks;
using Lantedor.Threading.Tasks;
using Lantedor.VideoSurveillance.Common.Security;

public class NoStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
{
    public TimeSpan RenewalThreshold
    {
        get; set;
    }

    public string Token => null;

    public void Dispose()
    {
    }

    #region ITokenRenewalStrategyFactory Members

    public ITokenRenewalStrategy Create()
    {
        return new NoStrategy();
    }

    #endregion ITokenRenewalStrategyFactory Members

    public Task<SecurityTokenResult> AcquireTokenAsync()
    {
        return Task.FromResult(new SecurityTokenResult("", DateTime.MaxValue));
    }

    public Task<SecurityTokenResult> AcquireTokenAsync(string token)
    {
        // The supplied token is ignored.
        return Task.FromResult(new SecurityTokenResult("", DateTime.MaxValue));
    }

    public Task ResetAsync()
    {
        return TaskEx.CompletedTask;
    }
}
