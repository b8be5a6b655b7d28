/*
 * Requests sent through the security propagator and dispatched by
 * SecurityInformationSource.PropagateRequest to invalidation or to a certificate update.
 */
using Lantedor.VideoSurveillance.Common.Security;

namespace Lantedor.StreamManagement.Security
{
    public class InvalidateRequest : ISecurityUpdateRequest
    {
        /// <summary>
        /// When null, only the token is invalidated and the current strategy is kept.
        /// </summary>
        public ITokenRenewalStrategyFactory StrategyUpdate { get; }
        public InvalidateRequest(ITokenRenewalStrategyFactory strategyUpdate = null)
        {
            this.StrategyUpdate = strategyUpdate;
        }
    }

    public class UpdateSecurityInformationsRequest : ISecurityUpdateRequest
    {
        public string MediaRouterCertificate { get; }
        /// <summary>
        /// When null, the client certificate is cleared to an empty string.
        /// </summary>
        public string ClientCertificate { get; }
        public UpdateSecurityInformationsRequest(string mediaRouterCertificate, string clientCertificate = null)
        {
            this.MediaRouterCertificate = mediaRouterCertificate;
            this.ClientCertificate = clientCertificate;
        }
    }
}
