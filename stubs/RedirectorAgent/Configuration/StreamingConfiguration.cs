// Stand-in for the redirector agent's assembly (Lantedor.StreamManagement.Agent); see RedirectorService.cs.
using Lantedor.Configuration;
using Lantedor.StreamManagement.Configuration;

namespace Lantedor.StreamManagement.Agent.Configuration
{
    /// <summary>The streaming parameters redirectors are given unless configured otherwise.</summary>
    public class StreamingConfiguration
    {
        public static readonly StreamingConfiguration Default = new StreamingConfiguration();

        public StreamTransmissionParameters StreamTransmissionParameters { get; } = StreamTransmissionParameters.Default;

        public IStreamReceptionParameters StreamReceptionParameters { get; } = new StreamReceptionParameters();
    }

    public static class StreamReceptionParametersExtensions
    {
        /// <summary>The parameters as the data object a redirector's configuration carries.</summary>
        public static StreamReceptionParameters ToStreamReceptionParameters(this IStreamReceptionParameters parameters)
        {
            return parameters as StreamReceptionParameters ?? new StreamReceptionParameters
            {
                ConcurrentReceiveAsync = parameters.ConcurrentReceiveAsync,
                CopyReceptionBuffer = parameters.CopyReceptionBuffer,
                DefaultTimestampingFrequency = parameters.DefaultTimestampingFrequency,
                MulticastLoopback = parameters.MulticastLoopback,
                MulticastTimeToLive = parameters.MulticastTimeToLive,
                NetworkReaderBufferSize = parameters.NetworkReaderBufferSize,
                InitialReceptionCheckTimeout = parameters.InitialReceptionCheckTimeout,
                ReceptionCheckTimeout = parameters.ReceptionCheckTimeout,
                SocketReceiveBufferSize = parameters.SocketReceiveBufferSize,
                StatsTrigger = parameters.StatsTrigger,
                UseReceptionStatistics = parameters.UseReceptionStatistics,
            };
        }
    }
}
