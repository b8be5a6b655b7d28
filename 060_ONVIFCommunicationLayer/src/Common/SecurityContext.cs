using System;
using System.Net;

namespace ONVIFCommunicationLayer
{
    /// <summary>
    /// Whose credentials a call is made with (Ver11 device relay operations): the owner's, unless
    /// the request names another user, whose credentials the request must then carry. Set for the
    /// calling thread until disposed.
    /// </summary>
    public sealed class SecurityContext : IDisposable
    {
        [ThreadStatic]
        private static SecurityContext s_current;

        private readonly SecurityContext m_previous;
        private readonly NetworkCredential m_ownerCredentials;
        private readonly string m_user;

        private SecurityContext(SecurityContext previous, NetworkCredential ownerCredentials, string user)
        {
            m_previous = previous;
            m_ownerCredentials = ownerCredentials;
            m_user = user;
        }

        public static SecurityContext Determine(NetworkCredential ownerCredentials, string user)
        {
            return s_current = new SecurityContext(s_current, ownerCredentials, user);
        }

        /// <summary>Null when the request may be sent; else why not (it is for another user and has no credentials of that user).</summary>
        public static Exception PrepareRequest(NetworkCredential requestCredentials)
        {
            var context = s_current;
            if (context == null || string.IsNullOrEmpty(context.m_user) ||
                (context.m_ownerCredentials != null && context.m_user == context.m_ownerCredentials.UserName))
                return null;
            if (requestCredentials == null || requestCredentials.UserName != context.m_user)
                return new UnauthorizedAccessException("The request is made for user " + context.m_user + " but carries no credentials of that user.");
            return null;
        }

        public void Dispose()
        {
            s_current = m_previous;
        }
    }
}
