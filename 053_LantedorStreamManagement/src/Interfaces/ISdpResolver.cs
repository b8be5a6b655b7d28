using Lantedor.Net.Streaming.Sdp;

namespace Lantedor.StreamManagement.Interfaces
{
    /// <summary>
    /// Provides an interface for SDP resolver. 
    /// </summary>
    public interface ISdpResolver
    {
        /// <summary>
        /// Resolves the SessionDescriptor from the media stream.
        /// </summary>
        /// <param name="streamRoute">Comunication route between the consumer and the source of the stream.</param>
        /// <returns>The produced SessionDescriptor.</returns>
        SessionDescriptor ResolveSdp(IStreamRoute streamRoute); 
    }
}
