using System;
using System.Threading.Tasks;

namespace Lantedor.Media.Gateway.Source.Writers
{
    /// <summary>
    /// Adapts an output stream to the two StreamChannel kinds, primary data and events.
    /// </summary>
    interface IOutputStreamAdapter : IDisposable
    {
        /// <summary>
        /// Sends media content on the primary data channel.
        /// </summary>
        Task SendPrimaryData(StreamableContent content);

        /// <summary>
        /// Sends content on the event channel.
        /// </summary>
        Task SendEvent(StreamableContent streamableContent);

        void Reset();

        /// <summary>
        /// Get a human readable status of the sink
        /// </summary>
        /// <param name="tabCount">Number of preceding tabs (\t)</param>
        /// <returns>Human readable status</returns>
        string GetStatus(int tabCount);
    }
}
