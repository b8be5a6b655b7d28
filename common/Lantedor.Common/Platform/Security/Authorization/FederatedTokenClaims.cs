namespace Lantedor.Platform.Security.Authorization
{
    public static class FederatedTokenClaims
    {
        /// <summary>The other system's token that a role's adjusted token carries.</summary>
        public const string FederatedTokenClaimType = "lantedor://claims/federatedtoken";
    }
}
