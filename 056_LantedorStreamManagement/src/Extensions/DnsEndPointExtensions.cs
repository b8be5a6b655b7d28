/*
 * Builds a standardized connection string for a DnsEndPoint by passing its host and port to
 * EndPointHelper.BuildStandardString.
 */
using System.Net;
using Lantedor.Network;

namespace Lantedor.StreamManagement.Extensions
{
    public static class DnsEndPointExtensions
    {
        public static string ToStandardizedString(this DnsEndPoint endPoint)
        {
            string connectionStringTo;
            EndPointHelper.BuildStandardString(endPoint.Host, endPoint.Port, out connectionStringTo);
            return connectionStringTo;
        }
    }
}
