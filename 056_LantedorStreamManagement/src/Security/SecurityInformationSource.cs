/*
 * Hands out security tokens for video stream access and caches them, renewing them in the
 * background through a main renewal strategy plus optional chained strategies. Callers get tokens
 * from AcquireTokenResponseAsync or ApplySecurityHeadersAsync. Both go through
 * EnsureCurrentTokenValid, which starts at most one pending acquisition at a time and reports
 * whether the cached token can still be used. Invalidation and certificate updates go out through
 * a request propagator that may be shared between instances, and they come back to each registered
 * instance through PropagateRequest. An async lock serializes token access, strategy changes and
 * resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Lantedor.Concurrency.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.Net.Streaming.Rtsp.Header;
using Lantedor.Platform.Security.Utilities;
using Lantedor.Serialization;
using Lantedor.Utils;
using Lantedor.VideoSurveillance.Common.Security;
using SecurityTokenResult = Lantedor.VideoSurveillance.Common.Security.SecurityTokenResult;

namespace Lantedor.StreamManagement.Security
{
    /// <summary>
    /// The source of security information (security tokens to access video streams)
    /// </summary>
    [DataContract]
    [BackwardCompatibilityIgnore(true)]
    public class SecurityInformationSource : Disposable, IAsyncRequestCallback<ISecurityUpdateRequest>
    {
        /// <summary>
        /// Gets or sets the client certificate string (base 64 encoded der).
        /// </summary>
        [DataMember]
        public string ClientCertificateBase64 { get; set; }
        /// <summary>
        /// Gets or sets the media router certificate string (base 64 encoded der).
        /// </summary>
        [DataMember]
        public string MediaRouterCertificateBase64 { get; set; }

        /// <summary>
        /// The strategy who used to acquire token. Can be null for strategy-less use (a generic token).
        /// </summary>
        public ITokenRenewalStrategyFactory RenewalStrategyFactory
        {
            // A null factory leaves the current strategy in place; only a non-null factory
            // replaces it.
            get => m_renewalStrategyFactory;
            private set
            {
                m_renewalStrategyFactory = value;
                if (m_renewalStrategyFactory != null)
                {
                    // The previous strategy is disposed before its replacement is created, so only
                    // one main strategy is ever held.
                    m_renewalStrategy?.Dispose();
                    m_renewalStrategy = m_renewalStrategyFactory.Create();

                    EnsureCurrentTokenValid();
                    // Don't wait for the next request to trigger a token acquisition 
                    // otherwise tunneling back camera stream will yield an error.
                }
            }
        }

        /// <summary>
        /// How long before ValidUntil a renewal is started; it is also pushed onto every strategy
        /// created with a threshold.
        /// </summary>
        [DataMember]
        private TimeSpan RenewalThreshold { get; set; }

        /// <summary>
        /// Serialization view of the factory: the getter returns null when the factory's runtime
        /// type has no DataContract attribute, so factories that cannot be serialized are left out.
        /// The setter runs the same replace-and-acquire steps as RenewalStrategyFactory.
        /// </summary>
        [DataMember]
        private ITokenRenewalStrategyFactory SerializedRenewalStrategyFactory
        {
            get => m_renewalStrategyFactory?.GetType().GetCustomAttribute<DataContractAttribute>() == null ? null : m_renewalStrategyFactory;
            set
            {
                m_renewalStrategyFactory = value;
                if (m_renewalStrategyFactory != null)
                {
                    m_renewalStrategy?.Dispose();
                    m_renewalStrategy = m_renewalStrategyFactory.Create();

                    EnsureCurrentTokenValid();
                    // Don't wait for the next request to trigger a token acquisition 
                    // otherwise tunneling back camera stream will yield an error.
                }
            }
        }

        private readonly System.Lazy<ILogger> m_solazyLogger;

        /// <summary>
        /// Strategies chained after the main one; each receives the previous token string and
        /// returns a new token.
        /// </summary>
        private readonly List<ITokenRenewalStrategy> m_additionalStrategies;

        [DataMember]
        private readonly string m_friendlyName;

        /// <summary>
        /// The single in-flight acquisition. It is null when none has been started or after its
        /// result was taken, and its task yields null on failure instead of faulting.
        /// </summary>
        private Task<SecurityTokenResult> m_pendingRequest;
        private ITokenRenewalStrategy m_renewalStrategy;
        private ITokenRenewalStrategyFactory m_renewalStrategyFactory;
        private SecurityTokenResult m_token;
        private readonly AsyncRequestPropagator<ISecurityUpdateRequest> m_invalidatePropagator;

        private readonly AsyncLock m_lock;
        private ILogger Logger => m_solazyLogger.Value;

        /// <summary>
        /// Default constructor for serialization.
        /// </summary>
        public SecurityInformationSource() : this(true)
        {
            // Instances built for deserialization get their own propagator, so they share no
            // invalidation with other instances.
            this.m_invalidatePropagator = new AsyncRequestPropagator<ISecurityUpdateRequest>();
            this.m_invalidatePropagator.Register(this);
        }

        /// <summary>
        /// Constructor for deep cloning.
        /// </summary>
        public SecurityInformationSource(SecurityInformationSource other) : this(other?.m_friendlyName,
            other?.m_renewalStrategyFactory, other?.MediaRouterCertificateBase64, other?.m_invalidatePropagator)
        {
            // The clone shares the source's propagator, so invalidation and certificate updates
            // sent through either instance reach both.
            ClientCertificateBase64 = other?.ClientCertificateBase64 ?? string.Empty;
        }

        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="friendlyName">Friendly name of this token provider.</param>
        /// <param name="strategyFactory">The strategy to use to acquire the token.</param>
        /// <param name="renewalThreshold">
        /// The time before expiration in which to start renewing the token.
        /// If null is provided, the default security center token configuration value is used.
        /// </param>
        /// <exception cref="ArgumentException">
        /// Thrown if the arguments are not valid.
        /// </exception>
        public SecurityInformationSource(string friendlyName, ITokenRenewalStrategyFactory strategyFactory, string mediaRouterCertificate = null, AsyncRequestPropagator<ISecurityUpdateRequest> propagator = null, TimeSpan? renewalThreshold = null)
            : this(false)
        {
            this.m_friendlyName = friendlyName;
            this.MediaRouterCertificateBase64 = mediaRouterCertificate ?? string.Empty;
            this.RenewalThreshold = (renewalThreshold ?? SecurityCenterAccessTokenConfiguration.Default.DefaultRenewalThreshold);
            this.RenewalStrategyFactory = strategyFactory;
            // Set after the factory property has already started the first acquisition, so that
            // acquisition runs before the threshold is pushed onto the strategy.
            if (m_renewalStrategy != null)
            {
                m_renewalStrategy.RenewalThreshold = this.RenewalThreshold;
            }
            this.m_invalidatePropagator = propagator ?? new AsyncRequestPropagator<ISecurityUpdateRequest>();
            this.m_invalidatePropagator.Register(this);
        }

        /// <summary>
        /// Shared setup for every constructor; isDeserialized only picks the logger name, adding
        /// the "_MC" suffix for instances made by the parameterless constructor.
        /// </summary>
        private SecurityInformationSource(bool isDeserialized)
        {
            m_lock = new AsyncLock();
            AddDisposableMember(m_lock);

            m_solazyLogger = new System.Lazy<ILogger>(() =>
            {
                // MC logger differs from instance because serialization/deserialization does not conserve the ILogger instance, 
                // so a new one is created on the media router side and that creates conflict when MC and MR are on the same PC.
                var logger = GlobalLogManager.CreateInstanceLogger(this, isDeserialized ? (m_friendlyName + "_MC") : m_friendlyName);
                // The logger is created on first use and then disposed along with this instance.
                AddDisposableMember(logger);
                return logger;
            });

            m_additionalStrategies = new List<ITokenRenewalStrategy>();
        }

        /// <inheritdoc />
        protected override void OnDispose()
        {
            base.OnDispose();

            // Unregistering stops later propagated requests from reaching a disposed instance.
            this.m_invalidatePropagator.Unregister(this);

            m_renewalStrategy?.Dispose();
            foreach (var additionalStrategy in m_additionalStrategies)
            {
                additionalStrategy.Dispose();
            }
        }

        /// <summary>
        /// Acquire the token, whether it's a cached one or newly acquired.
        /// </summary>
        public async Task<SecurityTokenResult> AcquireTokenResponseAsync()
        {
            // The lock is held while awaiting the pending acquisition, so concurrent callers queue
            // and then reuse the token it stored.
            using (await m_lock.LockAsync())
            {
                if (IsDisposed) throw new ObjectDisposedException(nameof(SecurityInformationSource));

                if (m_renewalStrategy == null)
                {
                    throw new InvalidOperationException("Renewal strategy is not set. ");
                }

                // A false result means a finished acquisition is waiting to be taken, or no usable
                // token exists and the pending request must be awaited. Example: with a 5 minute
                // threshold and a token valid for 3 more minutes, the first call starts a renewal
                // and still returns the old token; a later call finds the renewal completed and
                // takes it.
                if (!EnsureCurrentTokenValid())
                {
                    var token = await m_pendingRequest;
                    m_pendingRequest = null;

                    // could throw ObjectDisposedException
                    if (token != null)
                    {
                        if (IsDisposed) throw new ObjectDisposedException(nameof(SecurityInformationSource));

                        // A result carrying an error description is dropped, so the previously
                        // cached token, possibly null, is returned instead.
                        if (!string.IsNullOrWhiteSpace(token.ErrorDescription))
                        {
                            Logger.Warning?.Trace(new TraceEntry("Cannot acquire new tokens...")
                                .SetDetailedMessage(token.ErrorDescription));
                            token = null;
                        }
                    }

                    if (token != null)
                    {
                        m_token = token;
                        this.Logger.Performance?.Trace("AcquireTokenResponseAsync -> New token valid until {0}", m_token.ValidUntil.ToLogTime());
                    }
                }
                else if (m_token != null)
                {
                    this.Logger.Performance?.Trace("AcquireTokenResponseAsync -> Old token valid until {0}", m_token.ValidUntil.ToLogTime());
                }

                return m_token;
            }
        }

        /// <summary>
        /// Adds a new renewal strategy to this security source.
        /// 
        /// Current generated tokens will no be supplied after that call.
        /// </summary>
        public async Task AddRenewalStrategy(ITokenRenewalStrategyFactory strategyUpdate)
        {
            using (await m_lock.LockAsync())
            {
                // Strategies added here run after the main strategy in the order they were added.
                var strategy = strategyUpdate.Create();
                strategy.RenewalThreshold = this.RenewalThreshold;
                this.m_additionalStrategies.Add(strategy);
                // Clearing the token and the pending request makes the next acquisition go through
                // the extended chain rather than reuse a token made without it.
                m_token = null;
                m_pendingRequest = null;
            }
        }

        /// <summary>
        /// Applies the generated security token to the set of headers. 
        /// </summary>
        /// <param name="copy">The headers to apply the security token to</param>
        public async Task ApplySecurityHeadersAsync(List<RtspHeaderField> copy)
        {
            // Only asserts; a header that is already present is not removed.
            this.Logger.Assert(!copy.Any(h => h.Name.Equals("X-SecurityToken", StringComparison.OrdinalIgnoreCase)), $"Headers should not already contain a security token");
            // No token is added when the media router certificate is empty, as it is when RTSPS is
            // unsupported or no datastore proxy is used.
            if (!string.IsNullOrEmpty(this.MediaRouterCertificateBase64))
            {
                var tokenResult = await AcquireTokenResponseAsync();
                var tokenString = tokenResult?.TokenString;
                if (!string.IsNullOrEmpty(tokenString))
                {
                    copy.Add(new RtspHeaderSecurityToken(tokenString));
                }
            }
        }

        public async Task InvalidateAsync(ITokenRenewalStrategyFactory strategyUpdate = null)
        {
            // The request goes to every instance registered on the propagator, this one included,
            // and each handles it through PropagateRequest.
            await m_invalidatePropagator.SendRequestAsync(new InvalidateRequest(strategyUpdate));
        }

        /// <summary>
        /// Update the security source information. This forces new security tokens acquisitions if those are based on no
        /// renewal strategy.
        /// </summary>
        public async Task UpdateInformationsAsync(string mediaRouterCertificate, string clientCertificate = null)
        {
            await m_invalidatePropagator.SendRequestAsync(new UpdateSecurityInformationsRequest(mediaRouterCertificate, clientCertificate));
        }

        /// <inheritdoc />
        public async Task PropagateRequest(ISecurityUpdateRequest args)
        {
            // Request types not matched here are ignored.
            switch (args)
            {
                case InvalidateRequest invalidate:
                    await InvalidateInternalAsync(invalidate.StrategyUpdate);
                    break;
                case UpdateSecurityInformationsRequest updateCertificates:
                    await UpdateInformationsInternalAsync(updateCertificates.MediaRouterCertificate, updateCertificates.ClientCertificate);
                    break;
            }
        }

        public async Task Reset(bool resetOriginalStrategy = false)
        {
            using (await m_lock.LockAsync())
            {
                await InternalReset(resetOriginalStrategy);
            }
        }

        /// <summary>
        /// Runs the chain: the main strategy's token string is passed to each additional strategy
        /// in turn. A null result stops the chain and is returned. An exception from any additional
        /// strategy makes the whole result null, but an exception from the main strategy is not
        /// caught here.
        /// </summary>
        private async Task<SecurityTokenResult> AcquireTokenAsync()
        {
            if (m_renewalStrategy == null) return null;
            var tokenResult = await m_renewalStrategy.AcquireTokenAsync();
            if (tokenResult != null && this.m_additionalStrategies.Count > 0)
            {
                try
                {
                    // Iterates over a copy of the list.
                    foreach (var strategy in this.m_additionalStrategies.ToList())
                    {
                        tokenResult = await strategy.AcquireTokenAsync(tokenResult.TokenString);
                        if (tokenResult == null)
                        {
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Warning?.Trace(ex, "Error while aquiring token from additionnal strategies.");
                    tokenResult = null;
                }
            }

            return tokenResult;
        }

        /// <summary>
        /// Precondition: m_token is not null; EnsureCurrentTokenValid calls CheckNullToken first so
        /// this is skipped when there is no token.
        /// </summary>
        private bool CheckExpiredToken()
        {
            if (m_token.ValidUntil <= DateTime.UtcNow)
            {
                this.Logger.Info?.Trace("Acquiring token since our previous token expired at {0:o}.", m_token.ValidUntil);
                return true;
            }

            return false;
        }

        private bool CheckExpiringToken()
        {
            var remainingTime = m_token.ValidUntil - DateTime.UtcNow;
            // Example: with a 5 minute threshold, a token 3 minutes from expiry triggers renewal,
            // while one 10 minutes away does not.
            if (remainingTime < RenewalThreshold)
            {
                this.Logger.Info?.Trace("Acquiring token since current will expire in expire in {0:N2}m{1:N2}s.", remainingTime.Minutes, remainingTime.Seconds);
                return true;
            }

            return false;
        }

        private bool CheckNullToken()
        {
            if (m_token == null)
            {
                this.Logger.Info?.Trace("Acquiring first token.");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Starts an acquisition only when none is pending and the token is missing, expired or
        /// within the threshold. The continuation turns a faulted acquisition into a null result,
        /// so awaiting the pending task does not throw for strategy errors.
        /// </summary>
        private bool EnsureCurrentTokenValid()
        {
            if (m_pendingRequest == null)
            {
                if (CheckNullToken() || CheckExpiredToken() || CheckExpiringToken())
                {
                    System.Diagnostics.Stopwatch sw = this.Logger.IsPerformanceEnabled ? System.Diagnostics.Stopwatch.StartNew() : null;
                    m_pendingRequest = AcquireTokenAsync().ContinueWith((t) =>
                    {
                        if (sw != null)
                        {
                            this.Logger.TracePerformance("Querying token took {0:F2}ms", sw.ElapsedMilliseconds);
                        }

                        if (t.IsFaulted)
                        {
                            this.Logger.Warning?.Trace(t.Exception, "Error while acceding token. Will not provide token on further requests...");
                            return null;
                        }

                        return t.Result;
                    }, TaskContinuationOptions.ExecuteSynchronously);
                }
            }

            // A completed request means a result is ready, so false is returned to make the caller
            // take it, even when the cached token is still valid.
            if (m_pendingRequest != null && m_pendingRequest.IsCompleted)
            {
                return false;
            }

            // Compares with null as false, so a missing token counts as not valid.
            return m_token?.ValidUntil > DateTime.UtcNow;
        }

        /// <inheritdoc />
        public async Task InternalReset(bool resetOriginalStrategy)
        {
            this.m_token = null;
            m_pendingRequest = null;

            foreach (var additionalStrategy in this.m_additionalStrategies)
            {
                additionalStrategy.Dispose();
            }

            // Chained strategies are disposed and dropped, so only the main strategy remains after
            // a reset.
            this.m_additionalStrategies.Clear();

            if (resetOriginalStrategy && this.m_renewalStrategy != null)
            {
                // Skipped if no renewal strategy has been set.
                await this.m_renewalStrategy.ResetAsync();
            }
        }

        private async Task InvalidateInternalAsync(ITokenRenewalStrategyFactory strategyUpdate)
        {
            using (await m_lock.LockAsync())
            {
                // The pending request is left alone when there is no strategy update, so an
                // acquisition already in flight is reused instead of a new one being started.
                this.m_token = null;
                if (strategyUpdate != null)
                {
                    this.Logger.Info?.Trace("Updating strategy and invalidating.");
                    // The setter disposes the old strategy and starts an acquisition on the new
                    // one. Clearing m_pendingRequest afterwards makes the EnsureCurrentTokenValid
                    // call below start a fresh acquisition.
                    this.RenewalStrategyFactory = strategyUpdate;
                    if (m_renewalStrategy != null)
                    {
                        m_renewalStrategy.RenewalThreshold = this.RenewalThreshold;
                    }
                    m_pendingRequest = null;
                }
                else
                {
                    this.Logger.Info?.Trace("Invalidating token.");
                }

                this.EnsureCurrentTokenValid();
            }
        }

        private async Task UpdateInformationsInternalAsync(string mediaRouterCertificate, string clientCertificate)
        {
            using (await m_lock.LockAsync())
            {
                this.Logger.Info?.Trace("Updating media router {0}certificate", clientCertificate != null ? "and client " : "");
                // A null client certificate is stored as empty. Afterwards the token, chained
                // strategies and main strategy state are reset before a new acquisition starts, so
                // no token from the old certificates is served.
                this.MediaRouterCertificateBase64 = mediaRouterCertificate;
                this.ClientCertificateBase64 = clientCertificate ?? string.Empty;
                await InternalReset(true);
                EnsureCurrentTokenValid();
            }
        }

    }
}
