using System;
using System.Security.Claims;

namespace Lantedor.Platform.Security.Claims
{
    public static class ClaimsIdentityExtensions
    {
        /// <summary>The first claim of that type read as a guid; Guid.Empty when there is none or it is not one.</summary>
        public static Guid GetGuidClaim(this ClaimsIdentity identity, string claimType)
        {
            var claim = identity == null ? null : identity.FindFirst(claimType);
            Guid value;
            return claim != null && Guid.TryParse(claim.Value, out value) ? value : Guid.Empty;
        }
    }
}
