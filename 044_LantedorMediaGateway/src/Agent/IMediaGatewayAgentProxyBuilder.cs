using System;
using System.Collections.Generic;
using Lantedor.Platform.Interfaces.Security;

namespace Lantedor.Media.Gateway.Agent
{
    /// <summary>
    /// Represents a builder for media gateway proxy instances.
    /// </summary>
    interface IMediaGatewayAgentProxyBuilder
    {
        /// <summary>
        /// Builds a media gateway agent proxy.
        /// </summary>
        /// <param name="directory">The directory name to connect to.</param>
        /// <param name="cred">The login credential object.</param>
        /// <param name="roleEntityGuid">The role entity guid</param>
        /// <param name="serverGuid">The server id guid.</param>
        /// <param name="allowedUsers">The allowed users</param>
        IMediaGatewayAgentProxy Build(
                                                string directory, 
                                                ILoginCredential cred, 
                                                Guid roleEntityGuid, 
                                                Guid serverGuid,
                                                List<Guid> allowedUsers);
    }
}
