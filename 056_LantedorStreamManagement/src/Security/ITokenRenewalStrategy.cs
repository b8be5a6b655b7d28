using System;
using System.Threading.Tasks;
using Lantedor.VideoSurveillance.Common.Security;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// Obtains a stream access token and renews it when it nears expiry. One instance serves one
    /// <see cref="SecurityInformationSource"/> and is disposed with it.
    /// </summary>
    public interface ITokenRenewalStrategy : IDisposable
    {
        /// <summary>How long before expiry the token is renewed.</summary>
        TimeSpan RenewalThreshold { get; set; }

        /// <summary>The current token, or null before the first acquisition.</summary>
        string Token { get; }

        /// <summary>The cached token, or a new one when there is none or it expires within the threshold.</summary>
        Task<SecurityTokenResult> AcquireTokenAsync();

        /// <summary>A token obtained in exchange for <paramref name="token"/> (a step chained after another strategy).</summary>
        Task<SecurityTokenResult> AcquireTokenAsync(string token);

        /// <summary>Forgets the cached token, so the next acquisition asks again.</summary>
        Task ResetAsync();
    }

    /// <summary>Creates the strategy instances; a factory is what configurations carry and copy.</summary>
    public interface ITokenRenewalStrategyFactory
    {
        ITokenRenewalStrategy Create();
    }

    /// <summary>A request propagated to every linked copy of a <see cref="SecurityInformationSource"/>.</summary>
    public interface ISecurityUpdateRequest
    {
    }
}
