using Lantedor.Archiver.Common.Interfaces;

namespace Lantedor.Archiver
{
    /// <summary>
    /// PTZ control contract for the agent.
    /// </summary>
    public interface IPTZ : IArchiverAgentService
    {
        /// <summary>
        /// Sends the full command in one call.
        /// </summary>
        void ControlPtz(CompletePtzCommand completePtzCommand);

        /// <summary>
        /// Set neckbone server URI for PTZDataService.
        /// </summary>
        /// <param name="ptzProxyUri">Neckbone Host Name</param>
        void SetPtzDataProxy(string ptzProxyUri);
    }
}
