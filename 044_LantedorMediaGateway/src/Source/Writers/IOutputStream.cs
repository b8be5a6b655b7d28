#region Using Directives

using System;
using System.Threading.Tasks;

#endregion

namespace Lantedor.Media.Gateway.Source.Writers
{
    /// <summary>
    /// Output stream interface
    /// </summary>
    interface IOutputStream : IDisposable
    {
        /// <summary>
        /// Determines whether this instance is ready to receive and send data.
        /// </summary>
        /// <returns>A Task that returns true if ready; otherwise, false.</returns>
        Task<bool> IsReady();

        /// <summary>
        /// Writes the asynchronous.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns>A Task that is being awaited.</returns>
        Task WriteAsync(StreamableContent content);

        /// <summary>
        /// Get the status of the output stream
        /// </summary>
        /// <param name="tabCount">Number of preceding tabs (\t)</param>
        /// <returns>Human readable status</returns>
        string GetStatus(int tabCount);
    }
}
