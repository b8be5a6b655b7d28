/*
 * Validates a security token and returns the user's entity id from the resolved identity. Despite
 * the Try name it never returns a failure value: an unsuccessful validation throws an Exception
 * carrying the validator's error and caught exception.
 */
using System;
using Lantedor.Platform.Security.Claims;
using Lantedor.Platform.Security.Utilities;

namespace Lantedor.Media.Gateway.Utility
{
    public class TokenUserIdResolver : ITokenUserIdResolver
    {
        private readonly ISecurityTokenValidator m_securityTokenValidator;

        public TokenUserIdResolver(ISecurityTokenValidator securityTokenValidator)
        {
            m_securityTokenValidator = securityTokenValidator;
        }

        public Guid TryGetUserId(string token)
        {
            var result = m_securityTokenValidator.ResolveIdentity(token, null);
        
            if (!result.Success) throw new Exception(result.Error, result.CaughtException);
            return WebTokenDescriptor.UserEntityId.GetValue(result.UserIdentity);
        }
    }
}
