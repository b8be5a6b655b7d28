/*
 * Thrown when a needed redirector cannot be added or two route nodes share no transport.
 */
using System;

namespace Lantedor.StreamManagement.Role.RouteResolving.RouteResolvingLayers
{
    class UnsupportedRedirectionException : Exception
    {
        public UnsupportedRedirectionException( string message )
            : base( message )
        {
        }
    }
}
