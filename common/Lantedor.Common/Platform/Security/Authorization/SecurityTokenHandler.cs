using System.Security.Claims;
using Lantedor.Security;

namespace Lantedor.Platform.Security.Authorization
{
    /// <summary>A handler a validator tries before its own issuers: it takes the tokens it knows and says whether they hold.</summary>
    public abstract class SecurityTokenHandler
    {
        /// <summary>False when the token is not one this handler reads; else whether it holds (the error says why not).</summary>
        public abstract bool TryValidate(JsonWebSecurityToken token, out bool valid, out ClaimsIdentity identity, out string error);
    }
}
