namespace Lantedor.StreamManagement.Security
{
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Threading.Tasks;
    using Lantedor.Utils;
    using Lantedor.VideoSurveillance.Common.Security;
    using Lantedor.VideoSurveillance.DataModel.Claims;

    /// <summary>
    /// Renewable token strategy when we have the server list (on redirector side).
    /// </summary>
    public class LocalRenewalStrategy : ITokenRenewalStrategyFactory
    {
        /// <summary>
        /// Gets the entity requesting the token.
        /// </summary>
        public Guid Entity { get; }

        /// <summary>
        /// Our agent GUID
        /// </summary>
        public Guid AgentId { get; }

        /// <summary>
        /// Server Certificate
        /// </summary>
        public X509Certificate2 ServerCertificate { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entity">Entity to request tokens for.</param>
        /// <param name="agentId">Our agent id.</param>
        /// <param name="serverCertificate">Server certificate used to issue tokens.</param>
        public LocalRenewalStrategy(Guid entity, Guid agentId, X509Certificate2 serverCertificate)
        {
            Entity = entity;
            AgentId = agentId;
            ServerCertificate = serverCertificate;
        }

        /// <summary>
        /// Each call builds a fresh instance with its own cached token; instances do not share
        /// tokens.
        /// </summary>
        public ITokenRenewalStrategy Create()
        {
            return new LocalRenewalStrategyInstance(Entity, AgentId, ServerCertificate);
        }
    }

    /// <summary>
    /// Token renewal strategy implementation
    /// </summary>
    internal class LocalRenewalStrategyInstance : ITokenRenewalStrategy
    {
        #region Private Members

        /// <summary>
        /// Diagnostics logger
        /// </summary>
        private readonly ILogger Logger;

        /// <summary>
        /// Agent entity id
        /// </summary>
        private Guid m_agentId;

        /// <summary>
        /// Entity id
        /// </summary>
        private Guid m_entityId;

        /// <summary>
        /// Has the token been disposed?
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Gets the server certificate
        /// </summary>
        private X509Certificate2 m_certificate;

        /// <summary>
        /// Current token
        /// </summary>
        private SecurityTokenResult m_token;

        #endregion Private Members

        /// <summary>
        /// This is how long before the end of the token to prepare the new token, when using a manual token source.
        /// </summary>
        public TimeSpan RenewalThreshold { get; set; }

        /// <summary>
        /// Current token to use to maintain our connection.
        /// </summary>
        public string Token
        {
            get
            {
                // Null until the first successful AcquireTokenAsync, or after ResetAsync.
                return m_token?.TokenString;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entity">Entity to request tokens for.</param>
        /// <param name="agentId">Our agent id.</param>
        /// <param name="serverCertificate">Server certificate used to issue tokens.</param>
        public LocalRenewalStrategyInstance(Guid entity, Guid agentId, X509Certificate2 serverCertificate)
        {
            // Set the logger
            Logger = GlobalLogManager.CreateInstanceLogger(this);

            m_entityId = entity;
            m_agentId = agentId;
            m_certificate = serverCertificate;

            // We should not be initialized with a null cert.
            Logger.Assert(serverCertificate != null, " LocalRenewalStrategy received a null Server Certificate");
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {
            if (!m_isDisposed)
            {
                Logger.Dispose();
                m_isDisposed = true;
            }
        }

        /// <summary>
        /// Acquire a token (if necessary).
        /// </summary>
        /// <returns>The security token result that is either the new token or the old one, depending on outcome.</returns>
        public async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            // Order matters: CheckNullToken must come first, because the other two read
            // m_token.ValidUntil and would throw on null; || stops at the first true.
            if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
            {
                // Issuing the token runs on the thread pool so the certificate signing does not
                // block the caller.
                var current = await Task.Run(
                    () =>
                    {
                        return new SecurityTokenResult(
                            MediaRedirectorToken.IssueToken(
                                m_certificate, m_agentId, m_entityId, m_certificate, m_agentId, out DateTime tokenEndDate), tokenEndDate);
                    });
                
                // A null result keeps the previous token, so a caller may get back a stale or
                // expired token.
                if (!(current is null))
                    m_token = current;
            }
            return m_token;
        }

        /// <summary>
        /// Acquire a new token (strategy-specific)
        /// </summary>
        /// <param name="newToken">Token to use as input to renewal process (optional)</param>
        /// <returns>The security token result that is either the new token or the old one, depending on outcome.</returns>
        public Task<SecurityTokenResult> AcquireTokenAsync(string newToken)
        {
            // This strategy only issues tokens itself; renewing from a given token string always
            // throws.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reset the token (forget the current token).
        /// </summary>
        /// <returns>Task that completes when the token acquisition strategy has reset itself.</returns>
        public Task ResetAsync()
        {
            m_token = null;
            return TaskEx.CompletedTask;
        }
        #region Private Methods

        /// <summary>
        /// Return true if the current token is expired and should not be used.
        /// </summary>
        /// <returns>True if the current token should not be used.</returns>
        private bool CheckExpiredToken()
        {
            if (m_token.ValidUntil > DateTime.UtcNow)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return true if the current token is soon to expire.
        /// </summary>
        /// <returns>True if the current token is about to be out-dated</returns>
        private bool CheckExpiringToken()
        {
            // With the default RenewalThreshold of zero this only triggers once the token is
            // expired. For example, with a threshold of 5 minutes and 3 minutes left, it renews
            // early.
            if (m_token.ValidUntil - DateTime.UtcNow >= RenewalThreshold)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return true if the token should not be used, because it has not been initialized.
        /// </summary>
        /// <returns>True if the token should not be used.</returns>
        private bool CheckNullToken()
        {
            if (m_token != null)
            {
                return false;
            }
            return true;
        }

        #endregion Private Methods
    }
}
