namespace Lantedor.StreamManagement.Security
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using Lantedor.Synergis.Common.Interfaces.DatastoreProxy;
    using Lantedor.Threading.Tasks;
    using Lantedor.Utils;
    using Lantedor.VideoSurveillance.Common.Security;
    using Lantedor.VideoSurveillance.DataModel.Claims;

    /// <summary>
    /// Basic token renewal strategy based on renewing tokens from the directory instance (agent proxy).
    /// </summary>
    public abstract class DirectoryTokenRenewalStrategy : ITokenRenewalStrategyFactory, ITokenRenewalStrategy
    {
        /// <summary>
        /// Entity that was passed as input for the token.
        /// </summary>
        protected readonly Guid m_entity;
    
        /// <summary>
        /// Agent implementation of a Directory instance.
        /// </summary>
        protected readonly IDatastoreProxy m_proxy;

        /// <summary>
        /// Last received security token.
        /// </summary>
        protected SecurityTokenResult m_token;


        /// <summary>
        /// Create an instance of this token renewal strategy.
        /// </summary>
        /// <returns>A new token renewal strategy.</returns>
        public abstract ITokenRenewalStrategy Create();

        /// <summary>
        /// Generates the token descriptor used to request a token from the directory.
        /// </summary>
        protected abstract Platform.Interfaces.DatastoreProxy.Workflows.Claims.IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity);

        /// <summary>
        /// This is how long before the end of the token to prepare the new token, when using a manual token source.
        /// </summary>
        public TimeSpan RenewalThreshold { get; set; }

        /// <summary>
        /// Gets the current token string.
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
        /// <param name="proxy">DataStoreProxy to request tokens from.</param>
        /// <param name="entity">Entity we are interested in requesting tokens for.</param>
        protected DirectoryTokenRenewalStrategy(IDatastoreProxy proxy, Guid entity)
        {
            Guard.ArgumentNotNull(proxy, nameof(proxy));

            m_proxy = proxy;
            m_entity = entity;
        }

        /// <summary>
        /// Dispose method
        /// </summary>
        public void Dispose()
        {   
            // Currently nothing to do... 
        }

        /// <summary>
        /// Renew our token.
        /// </summary>
        /// <returns>The current token, or null when the system configuration is not available.</returns>
        public virtual async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            // Without a system configuration, no token is requested and null is returned, even
            // when a cached token exists.
            if (!(m_proxy.EntityManager.SystemConfiguration is null))
            {
                // CheckNullToken must come first; the other checks read m_token.ValidUntil and
                // would throw on null.
                if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
                {
                    var descriptor = GenerateTokenDescriptor(m_entity);
                    // A subclass that returns null fails here, before any request reaches the
                    // directory.
                    Guard.NotNull(descriptor, nameof(descriptor));

                    var entityTokenQuery = await m_proxy.SecurityManager.GetAccessTokenAsync(
                        descriptor,
                        new List<Guid> { m_entity });

                    // Should only have one result
                    if (!(entityTokenQuery is null))
                    {
                        // Only the result for our own entity is used. A failed result is stored as
                        // an error result, and if no result matches, m_token becomes null, so the
                        // next call requests again.
                        m_token = entityTokenQuery.Results.Where(tok=>tok.EntityId == m_entity ).Select(tok => tok.Success ? new SecurityTokenResult(tok.Token, tok.ValidityEnd) : new SecurityTokenResult(tok.ErrorDescription)).FirstOrDefault();
                    }
                }
                return m_token;
            }
            return null;
        }

        /// <summary>
        /// Acquire a new token (strategy-specific)
        /// </summary>
        /// <param name="token">Token to use as input to renewal process (optional)</param>
        /// <returns>The security token result that is either the new token or the old one, depending on outcome.</returns>
        public Task<SecurityTokenResult> AcquireTokenAsync(string token)
        {
            // Cannot do this with our directory strategy.
            return Task.FromResult<SecurityTokenResult>(default);
        }

        /// <summary>
        /// Reset the token (forget the current token).
        /// </summary>
        /// <returns>Task that completes when the token has been reset.</returns>
        public Task ResetAsync()
        {
            m_token = null;
            return TaskEx.CompletedTask;
        }
        /// <summary>
        /// Return true if the current token is expired and should not be used
        /// </summary>
        /// <returns>True if the current token should not be used</returns>
        protected bool CheckExpiredToken()
        {
            if (m_token.ValidUntil > DateTime.UtcNow)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return true if the current token is soon to expire
        /// </summary>
        /// <returns>True if the current token is about to be out-dated</returns>
        protected bool CheckExpiringToken()
        {
            // Renews once less than RenewalThreshold remains. For example, with a threshold of 10
            // minutes and 4 minutes left, it returns true.
            if (m_token.ValidUntil - DateTime.UtcNow >= RenewalThreshold)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Return true if the token should not be used, because it has not been initialized 
        /// </summary>
        /// <returns>True if the token should not be used </returns>
        protected bool CheckNullToken()
        {
            if (m_token != null)
            {
                return false;
            }
            return true;
        }

    }

    /// <summary>
    /// Instance for the agent implementation that uses the proxy directory instance and token requests. 
    /// </summary>
    public class DirectoryAnnounceTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        public DirectoryAnnounceTokenRenewalStrategy(IDatastoreProxy proxy, Guid agentGuid) : base(proxy, agentGuid)
        { }


        public override ITokenRenewalStrategy Create()
        {
            // The new instance shares the proxy and entity but starts with no token.
            return new DirectoryAnnounceTokenRenewalStrategy(m_proxy, m_entity);
        }

        protected override Platform.Interfaces.DatastoreProxy.Workflows.Claims.IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            return new MediaAnnounceTokenDescriptor(entity);
        }
    }

    /// <summary>
    /// Instance based on the directory instance and token renewal with a media access token descriptor. 
    /// </summary>
    public class DirectoryMediaAccessTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        public DirectoryMediaAccessTokenRenewalStrategy(IDatastoreProxy proxy, Guid agentGuid) : base(proxy, agentGuid)
        { }

        public override ITokenRenewalStrategy Create()
        {
            return new DirectoryMediaAccessTokenRenewalStrategy(m_proxy, m_entity);
        }

        protected override Platform.Interfaces.DatastoreProxy.Workflows.Claims.IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            // A shared descriptor is used, so the entity argument has no effect on the descriptor;
            // the entity still goes into the request list.
            return MediaAccessTokenDescriptor.Instance;
        }
    }

    /// <summary>
    /// Instance based on the directory instance and token renewal with a fusion stream access token descriptor. 
    /// </summary>
    public class DirectoryFusionStreamAccessTokenRenewalStrategy : DirectoryTokenRenewalStrategy
    {
        public DirectoryFusionStreamAccessTokenRenewalStrategy(IDatastoreProxy proxy, Guid fusionStreamId) : base(proxy, fusionStreamId)
        {}

        public override ITokenRenewalStrategy Create()
        {
            return new DirectoryFusionStreamAccessTokenRenewalStrategy(m_proxy, m_entity);
        }

        protected override Platform.Interfaces.DatastoreProxy.Workflows.Claims.IAccessTokenDescriptor GenerateTokenDescriptor(Guid entity)
        {
            return new FusionStreamAccessTokenDescriptor(entity);
        }
    }
    
}
