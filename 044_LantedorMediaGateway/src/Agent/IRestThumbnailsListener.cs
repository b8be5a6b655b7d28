#region Using Directives

using System;
using System.Threading.Tasks;

#endregion

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Rest protocol listener for thumbnails
    /// </summary>
    interface IRestThumbnailsListener
    {
        /// <summary>
        /// Generates a thumbnail with the given parameters.
        /// </summary>
        /// <param name="parameters">The generation parameters</param>
        /// <param name="authenticatedUser">The authenticated user guid.</param>
        /// <returns>The bytes and the actual seek time(can be different) for the thumbnail</returns>
        Task<Tuple<byte[], DateTime>> GenerateThumbnail(ThumbnailGenerationParameters parameters, Guid authenticatedUser);
    }
}
