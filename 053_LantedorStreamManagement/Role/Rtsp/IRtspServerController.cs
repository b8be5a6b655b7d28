using Lantedor.StreamManagement.Role.Interfaces;

namespace Lantedor.StreamManagement.Role.Rtsp
{
    /// <summary>
    /// The role's RTSP server: consumers' requests come in through it and their answers go out
    /// through it; stream owners announce their streams through it.
    /// </summary>
    internal interface IRtspServerController : IStreamConsumerInterface, IStreamConfigurationProvider
    {
    }
}
