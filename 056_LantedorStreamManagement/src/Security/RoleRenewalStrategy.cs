namespace Lantedor.StreamManagement.Security
{
    using System;
    using System.Threading.Tasks;
    using Lantedor.Diagnostics.Logging;
    using Lantedor.Threading.Tasks;
    using Lantedor.Utils;
    using Lantedor.VideoSurveillance.Common.Security;

    /// <summary>
    /// Token renewal strategy factory when we have a role to request tokens with.
    /// </summary>
    public class RoleRenewalStrategy : ITokenRenewalStrategyFactory
    {
        /// <summary>
        /// Gets the entity requesting the token.
        /// </summary>
        public Guid Entity { get; }

        /// <summary>
        /// Gets the role-specific security token requester object.
        /// </summary>
        public SecurityTokenRequester Requester { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entity">Entity to request tokens for.</param>
        /// <param name="requester">Requester to request tokens through.</param>
        public RoleRenewalStrategy(Guid entity, SecurityTokenRequester requester)
        {
            Entity = entity;
            Requester = requester;
        }

        public ITokenRenewalStrategy Create()
        {
            // Each call builds a fresh instance with its own cached token, sharing only the
            // requester.
            return new RoleRenewalStrategyInstance(Entity, Requester);
        }
    }

    /// <summary>
    /// Renewable token strategy when we have a role and can request new tokens from it.
    /// </summary>
    internal class RoleRenewalStrategyInstance : ITokenRenewalStrategy
    {
        #region Private Members

        /// <summary>
        /// DiagnosticsLogger
        /// </summary>
        private readonly ILogger Logger;

        /// <summary>
        /// Entity id
        /// </summary>
        private Guid m_entityId;

        /// <summary>
        /// Has the object been disposed?
        /// </summary>
        private bool m_isDisposed;

        /// <summary>
        /// Token requester interface to request a token from, based on the entity.
        /// </summary>
        private SecurityTokenRequester m_requester;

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
                return m_token?.TokenString;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="entity">Entity to request tokens for.</param>
        /// <param name="requester">Request interface to request tokens from.</param>
        public RoleRenewalStrategyInstance(Guid entity, SecurityTokenRequester requester)
        {
            // Set the logger
            Logger = GlobalLogManager.CreateInstanceLogger(this);

            m_entityId = entity;
            m_requester = requester;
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
        /// Acquire a new token
        /// </summary>
        /// <returns>The security token result that is either the new token or the old one, depending on outcome.</returns>
        public async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            // CheckNullToken must run first, because the other checks read m_token.ValidUntil and
            // would throw on null.
            if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
            {
                Logger.TraceInformation("Request new token for {0}", m_entityId.ToBracket());

                // Wraps the Begin/End asynchronous pattern of the requester into a Task; the null
                // arguments are the callback and state, which FromAsync does not need.
                var current = await Task<SecurityTokenResult>.Factory.FromAsync(
                    m_requester.BeginSecurityTokenRequest(
                        m_entityId,
                        null,
                        null),
                    m_requester.EndSecurityTokenRequest);

                // We got a token 
                if (!(current is null))
                {
                    Logger.TraceInformation("New token received for {0} validity={1}", m_entityId.ToBracket(), current.ValidUntil.ToLogTime());
                    // When the requester returns null, the old token is kept and returned
                    // unchanged.
                    m_token = current;
                }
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
            // Renewing from a given token string always throws for this strategy.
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
            // The token is renewed when less than RenewalThreshold is left before ValidUntil; with
            // a zero threshold that happens only at expiry.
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
