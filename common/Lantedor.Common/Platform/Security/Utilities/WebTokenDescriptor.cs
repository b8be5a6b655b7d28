using System;

namespace Lantedor.Platform.Security.Utilities
{
    using Lantedor.Platform.Security.Claims;

    /// <summary>The claims of the web tokens the Directory issues to web clients.</summary>
    public static class WebTokenDescriptor
    {
        /// <summary>The user the token was issued to.</summary>
        public static readonly ClaimDefinition<Guid> UserEntityId = new ClaimDefinition<Guid>("lantedor://claims/UserEntityId");
    }
}
