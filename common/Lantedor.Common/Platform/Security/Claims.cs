using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Claims;

namespace Lantedor.Platform.Security.Claims
{
    /// <summary>A claim type carrying one typed value (a Guid, a byte, a string ...).</summary>
    public class ClaimDefinition<T>
    {
        public ClaimDefinition(string claimType)
        {
            ClaimType = claimType;
        }

        public string ClaimType { get; private set; }

        public Claim CreateClaim(T value)
        {
            return new Claim(ClaimType, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        /// <summary>The first value of this claim in the identity, if present and readable as <typeparamref name="T"/>.</summary>
        public bool TryGetValue(ClaimsIdentity identity, out T value)
        {
            value = default(T);
            var claim = identity?.FindFirst(ClaimType);
            if (claim == null) return false;
            try
            {
                var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
                value = type == typeof(Guid) ? (T)(object)Guid.Parse(claim.Value) : (T)Convert.ChangeType(claim.Value, type, CultureInfo.InvariantCulture);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        public T GetValue(ClaimsIdentity identity)
        {
            T value;
            if (!TryGetValue(identity, out value))
            {
                throw new KeyNotFoundException("The identity carries no readable " + ClaimType + " claim.");
            }
            return value;
        }
    }

    /// <summary>A privilege carried as a claim: the privilege claim type with the privilege's id as value.</summary>
    public class PrivilegedClaimDefinition
    {
        public const string PrivilegeClaimType = "lantedor://claims/privilege";

        public PrivilegedClaimDefinition(string name, Guid privilege)
        {
            Name = name;
            Privilege = privilege;
        }

        public string Name { get; private set; }
        public Guid Privilege { get; private set; }

        public Claim CreateClaim()
        {
            return new Claim(PrivilegeClaimType, Privilege.ToString("D"));
        }

        public bool IsGranted(ClaimsIdentity identity)
        {
            return identity != null && identity.FindAll(PrivilegeClaimType).Any(c =>
            {
                Guid id;
                return Guid.TryParse(c.Value, out id) && id == Privilege;
            });
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>The entities a token gives access to: one entity claim per entity id, "*" for all.</summary>
    public static class EntityAccessTokenRequest
    {
        public const string EntityClaimType = "lantedor://claims/entity";

        /// <summary>The entity a token was first issued for, kept when tokens are re-issued around it.</summary>
        public const string AuthorizedEntityClaimType = "lantedor://claims/authorizedentity";
        public const string AllEntities = "*";

        public static Claim CreateEntityClaim(Guid entityId)
        {
            return new Claim(EntityClaimType, entityId.ToString("D"));
        }

        /// <summary>As the two-argument form; gives the entity the token was first issued for (the entity itself when the token names none).</summary>
        public static bool IsEntityAuthorized(ClaimsIdentity identity, Guid entityId, out Guid originalAuthorizedEntity)
        {
            originalAuthorizedEntity = entityId;
            var original = identity == null ? null : identity.FindFirst(AuthorizedEntityClaimType);
            Guid id;
            if (original != null && Guid.TryParse(original.Value, out id))
                originalAuthorizedEntity = id;
            return IsEntityAuthorized(identity, entityId);
        }

        public static bool IsEntityAuthorized(ClaimsIdentity identity, Guid entityId)
        {
            return identity != null && identity.FindAll(EntityClaimType).Any(c =>
            {
                Guid id;
                return c.Value == AllEntities || (Guid.TryParse(c.Value, out id) && id == entityId);
            });
        }
    }
}

namespace Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims
{
    /// <summary>Describes the token to obtain from the Directory: whom it is for (its audience).</summary>
    public interface IAccessTokenDescriptor
    {
        string Audience { get; }
    }

    public class SecurityCenterAccessTokenRequest
    {
        public IAccessTokenDescriptor TokenDescriptor { get; set; }
    }

    public class SecurityCenterAccessToken
    {
        public SecurityCenterAccessToken(string token)
        {
            Token = token;
        }

        public string Token { get; private set; }
    }

    public class SecurityCenterAccessTokenResponse
    {
        public bool Success { get; set; }
        public string ErrorDescription { get; set; }
        public DateTime ValidFrom { get; set; }
        public DateTime ValidUntil { get; set; }
        public IList<SecurityCenterAccessToken> Tokens { get; set; } = new List<SecurityCenterAccessToken>();
    }

    /// <summary>One entity's answer to an access-token query.</summary>
    public class EntityAccessTokenResult
    {
        public Guid EntityId { get; set; }
        public bool Success { get; set; }
        public string Token { get; set; }
        public DateTime ValidityStart { get; set; }
        public DateTime ValidityEnd { get; set; }
        public string ErrorDescription { get; set; }
    }

    public class EntityAccessTokenQueryResult
    {
        public IList<EntityAccessTokenResult> Results { get; set; } = new List<EntityAccessTokenResult>();
    }
}

namespace Lantedor.Synergis.Common.Interfaces.DatastoreProxy
{
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using Lantedor.Platform.Interfaces.DatastoreProxy.Workflows.Claims;

    public partial interface IDatastoreProxy
    {
        INetworkManager NetworkManager { get; }
    }

    /// <summary>The network facts of the Directory connection the media router's clients need.</summary>
    public interface INetworkManager
    {
        /// <summary>The media router's certificate; null while logged off.</summary>
        X509Certificate2 MediaRouterServerCertificate { get; }

        /// <summary>True when the media router serves RTSP over TLS.</summary>
        bool SupportsRtsps { get; }
    }

    public partial interface ISecurityManager
    {
        /// <summary>Asks the Directory for one access token per entity, as the descriptor describes.</summary>
        Task<EntityAccessTokenQueryResult> GetAccessTokenAsync(IAccessTokenDescriptor descriptor, List<Guid> entities);

        /// <summary>Asks the Directory for the tokens the request describes.</summary>
        Task<SecurityCenterAccessTokenResponse> ObtainTokensAsync(SecurityCenterAccessTokenRequest request);
    }
}
