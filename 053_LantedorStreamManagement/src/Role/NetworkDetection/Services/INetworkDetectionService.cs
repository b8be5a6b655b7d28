using Lantedor.ServiceModel.ServiceInterfaces;

namespace Lantedor.StreamManagement.Role.NetworkDetection.Services
{
    /// <summary>
    /// Describes Network detection service
    /// </summary>
    public interface INetworkDetectionService : ILantedorService
    {
        /// <summary>
        /// Starts network detection
        /// </summary>
        /// <param name="timout">Timeout</param>
        void Start(TestParameters timout);

        /// <summary>
        /// Stop network detection
        /// </summary>
        void Stop();

        /// <summary>
        /// Gets the service id
        /// </summary>
        string ServiceId { get; }

        /// <summary>
        /// Initializes network detection service
        /// </summary>
        /// <param name="linkConfigurations">Link configurations</param>
        void Initialize(System.Collections.Generic.List<LinkConfiguration> linkConfigurations);
    }
}
