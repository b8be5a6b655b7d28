namespace DorneRa.WebServices.AsyncRequests
{
    using System;
    using System.Net;

    /// <summary>
    /// What every request to a camera's web services shares: a copy of the caller's context, the
    /// entry service address and the credentials built from the context's connection info.
    /// Dispose marks the request disposed before the derived class releases its SOAP clients.
    /// </summary>
    internal abstract class AbstractBaseAsyncRequest : IDisposable
    {
        /// <summary>Path of the camera's entry service (it lists the other services).</summary>
        public const string EntryServicePath = "vapix/services";

        protected readonly ICredentials m_credentials;
        protected readonly string m_url;
        private int m_disposed;

        protected AbstractBaseAsyncRequest(IRequestContext requestContext)
        {
            RequestContext = requestContext;
            var connection = requestContext.ConnectionInfo;
            m_url = NetworkUtilities.BuildUri(connection.IsHttpSecure, connection.IpAddress, connection.Port, EntryServicePath);
            m_credentials = NetworkUtilities.BuildCredentialCache(connection.IpAddress, connection.Port, connection.UserName,
                connection.Password, connection.IsUsingDigest, connection.IsHttpSecure);
        }

        public IRequestContext RequestContext { get; private set; }

        public bool IsDisposed
        {
            get { return m_disposed != 0; }
        }

        public void Dispose()
        {
            if (System.Threading.Interlocked.Exchange(ref m_disposed, 1) == 0)
            {
                Dispose(true);
            }
        }

        protected abstract void Dispose(bool disposing);
    }
}
