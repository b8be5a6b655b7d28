#region Using Directives

using System.Threading.Tasks;
using Lantedor.Media.Gateway.Utility;

#endregion

namespace Lantedor.Media.Gateway.Source.Writers
{
    /// <summary>
    /// Represents the object that creates the proper <see cref="IStreamWriter"/> instances.
    /// </summary>
    interface IStreamWriterFactory
    {
        /// <summary>
        /// Create a <see cref="IStreamWriter"/> instance.
        /// </summary>
        /// <param name="mediaSource">A media source.</param>
        /// <param name="sessionId">The session id.</param>
        /// <returns>The new <see cref="IStreamWriter"/> instance.</returns>
        Task<IStreamWriter> CreateOutputAsync(IMediaSource mediaSource, StringId<SessionId> sessionId);
    }
}
