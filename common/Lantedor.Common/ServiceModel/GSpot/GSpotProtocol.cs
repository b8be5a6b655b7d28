using System;

namespace Lantedor.ServiceModel.GSpot
{
    /// <summary>
    /// The addresses of the service framework: gspot://HOST/ names a service host (a server, by its
    /// guid or end point), gspot://HOST/DOMAIN/ a service domain on it, gspot://HOST/DOMAIN/SERVICE a service.
    /// </summary>
    public static class GSpotProtocol
    {
        public const string Scheme = "gspot";
        public const string SchemePrefix = Scheme + "://";

        public static string CreateUri(string host)
        {
            return SchemePrefix + host + "/";
        }

        public static string CreateUri(string host, string serviceDomainId, string serviceId)
        {
            return CreateUri(host) + serviceDomainId + "/" + serviceId;
        }

        public static string CreateUri(Guid serverGuid, string serviceDomainId, string serviceId)
        {
            return CreateUri(serverGuid.ToString(), serviceDomainId, serviceId);
        }

        /// <summary>The host part of a gspot address ("" for a relative one such as "/").</summary>
        public static string GetHost(string uri)
        {
            var rest = uri.StartsWith(SchemePrefix, StringComparison.OrdinalIgnoreCase) ? uri.Substring(SchemePrefix.Length) : uri.TrimStart('/');
            int slash = rest.IndexOf('/');
            return slash < 0 ? rest : rest.Substring(0, slash);
        }

        /// <summary>The address of a service of a domain on the host reached at that address and port.</summary>
        public static string CreateUri(string address, int port, string serviceDomainId, string serviceId)
        {
            return CreateUri(address + ":" + port, serviceDomainId, serviceId);
        }
    }
}
