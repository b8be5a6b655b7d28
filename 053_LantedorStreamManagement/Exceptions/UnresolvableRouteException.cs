using System;
using Lantedor.StreamManagement.Common;

namespace Lantedor.StreamManagement
{
    /// <summary>No route could be resolved for a request; the error code goes back to the consumer.</summary>
    public class UnresolvableRouteException : Exception
    {
        public UnresolvableRouteException(string message, Exception innerException, RouteRequestErrorCode routeErrorCode)
            : base(message, innerException)
        {
            RouteErrorCode = routeErrorCode;
        }

        public RouteRequestErrorCode RouteErrorCode { get; private set; }
    }
}
