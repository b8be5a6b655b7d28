using System;

namespace Lantedor.Media.Gateway.Utility
{
    /// <summary>
    /// Extrats the user Id from a token.
    /// </summary>
    public interface ITokenUserIdResolver
    {
        /// <summary>
        /// Gets a user id from a token
        /// </summary>
        /// <param name="token">The token</param>
        /// <returns>The user id</returns>
        Guid TryGetUserId(string token);
    }
}
