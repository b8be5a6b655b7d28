// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
using Lantedor.ServiceModel;

namespace Lantedor.StreamManagement.Agent
{
    public static class Constants
    {
        /// <summary>The domain the redirector services of a server run in.</summary>
        public static readonly ServiceDomainCreationInfo RedirectorServiceDomainInfo =
            new ServiceDomainCreationInfo("StreamManagement", "RedirectorDomain", LoadingStrategyType.SharedNewProcess, "Lantedor.Redirector");
    }
}
