#region Using Directives

using System;
using System.Threading.Tasks;
using Lantedor.Media.Gateway.Source.Writers;

#endregion

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Event sink interface for classes that can process StreamableContent objects
    /// </summary>
    interface IEventSink : IDisposable
    {
        /// <summary>
        /// Send a buffer of any kind
        /// </summary>
        /// <param name="streamableContent">The object to send</param>
        /// <returns>The task object representing the send operation</returns>
        Task SendAsync(StreamableContent streamableContent);

        /// <summary>
        /// Get a human readable status of the sink
        /// </summary>
        /// <param name="tabCount">Number of preceding tabs (\t)</param>
        /// <returns>Human readable status</returns>
        string GetStatus(int tabCount);
    }
}
