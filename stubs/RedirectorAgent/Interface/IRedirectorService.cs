// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
using System.Threading.Tasks;
using Lantedor.ServiceModel.ServiceInterfaces;
using Lantedor.StreamManagement.Agent.Configuration;

namespace Lantedor.StreamManagement.Agent.Interface
{
    /// <summary>What the Media Router asks of a redirector service on a server.</summary>
    public interface IRedirectorService : ILantedorService
    {
        /// <summary>Takes (or adds to) the outputs the service redirects and the limits it keeps.</summary>
        Task InitializeAsync(StreamFilterAgentConfig config);

        /// <summary>The status of the service's redirectors (the AgentStatus XML).</summary>
        Task<string> GetXmlStatusAsync();

        Task UpdateLimitsAsync(int maximumLiveOutput, int maximumPlaybackOutput, bool isCommonBandwidthLimit,
            decimal liveBandwidthSoftLimit, decimal liveBandwidthHardLimit, decimal playbackBandwidthSoftLimit, decimal playbackBandwidthHardLimit);
    }
}
