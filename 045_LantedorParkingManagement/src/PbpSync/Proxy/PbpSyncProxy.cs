using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using Lantedor.Diagnostics.Logging;
using Lantedor.ParkingManagement.Helper;

namespace Lantedor.ParkingManagement.PbpSync.Proxy
{
    /// <summary>
    /// WCF client for the pay-by-plate sync service; a failed call or transport fault marks it
    /// faulted once, aborts the channel and raises Faulted, after which the owner is expected to
    /// replace it.
    /// </summary>
    public class PbpSyncProxy : IPbpSyncProxy
    {
        #region Constants

        private const string BaseUri = "http://{0}:{1}";

        #endregion

        #region Fields and Properties

        private readonly string m_hostname;
        private readonly ILogger m_logger;
        private readonly int m_wcfPort;
        private bool m_disposed;
        private IMobilePBPService m_pbpClient;
        /// <summary>
        /// Volatile because the channel's Faulted event can set this on a different thread from the
        /// one reading IsFaulted.
        /// </summary>
        private volatile bool m_isFaulted;

        public bool IsFaulted => m_isFaulted;

        private IClientChannel ClientChannel => m_pbpClient;

        #endregion

        #region Events

        public event EventHandler Faulted;

        #endregion

        #region Constructors 

        /// <summary>
        /// @see IPbpSyncProxyFactory
        /// </summary>
        internal PbpSyncProxy(ILogger logger, string hostname, int wcfPort)
        {
            Guard.ArgumentNotNull(logger, nameof(logger));

            m_logger = logger;
            m_hostname = hostname;
            m_wcfPort = wcfPort;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Dispose the current connection.
        /// This connection cannot be reused after being disposed.
        /// 
        /// This implementation should allow multiple calls to Dispose (the second calls does nothing)
        /// </summary>
        public void Dispose()
        {
            // allow multiple calls to dispose to not end up double-freeing resources
            if (m_disposed)
            {
                return;
            }

            // Close can throw on a faulted or timed-out channel; the catch falls back to Abort so
            // the channel is still released.
            try
            {
                // Unhooked first so that closing a broken channel does not raise Faulted on a
                // proxy that is being torn down.
                ClientChannel.Faulted -= OnCommunicationObjectFaulted;

                ((ICommunicationObject)ClientChannel)?.Close();
                ClientChannel?.Dispose();
            }
            catch (Exception)
            {
                ClientChannel?.Abort();
            }

            // Set even when Close failed, so a second Dispose never touches the channel again.
            m_disposed = true;
        }

        #endregion

        #region Private Methods and Event Handlers

        private void OnCommunicationObjectFaulted(object sender, EventArgs e)
        {
            this.OnFaulted();
        }

        private void OnFaulted()
        {
            // allow only one call to faulted (i.e. prevent further Faulted event dispatching)
            if (m_isFaulted)
            {
                // Both a failed call and the channel's own Faulted event lead here, so without
                // this guard listeners could get Faulted twice.
                return;
            }

            m_isFaulted = true;

            // From WCF documentation:
            //   WCF raises the Faulted event when the communication object reaches the Faulted state as a result of a transport error. 
            //   For example, this can happen when the server on the other end of a secure session is no longer available.
            //   The recommended approach for handling a faulted communication object is to have the Faulted event trigger the creation 
            //   of a new communication object or application-specific error behavior. Your error handler should abort the channel. 
            //   Otherwise, you may experience time-out exceptions when subsequently calling the Dispose method in the ClientBase<T>10 
            //   class to close the proxy.
            ClientChannel.Abort();

            // Raised after Abort, so handlers see a channel that is already unusable.
            Faulted?.Invoke(this, new EventArgs());
        }

        public Task ActivateMatchingAsync(bool activate, List<Guid> plateContainers)
        {
            // Throws before any call when OpenAsync has not created a channel.
            ThrowInvalidOperationExceptionIfNotOpened();

            try
            {
                // Not awaited, so only exceptions thrown while starting the call reach this catch;
                // a task that later fails does not mark the proxy faulted.
                return m_pbpClient.ActivateMatchingAsync(activate, plateContainers);
            }
            catch (Exception e)
            {
                TraceOperationException(e);
                OnFaulted();
                // Rethrown after marking the proxy faulted so the caller still sees the original
                // failure.
                throw;
            }
        }

        public async Task<ICollection<IsPermitHitsValidResult>> IsPermitHitsValidAsync(ICollection<PermitHit> permitHits)
        {
            ThrowInvalidOperationExceptionIfNotOpened();

            try
            {
                return await m_pbpClient.IsPermitHitsValidAsync(permitHits);
            }
            catch (Exception e)
            {
                TraceOperationException(e);
                OnFaulted();
                throw;
            }
        }

        public async Task<LastChanceLookupResult> IsPermitHitValidAsync(Guid entity, Plate plate)
        {
            ThrowInvalidOperationExceptionIfNotOpened();

            try
            {
                // The third argument is always passed as null by this proxy.
                return await m_pbpClient.IsPermitHitValidAsync(entity, plate, null);
            }
            catch (Exception e)
            {
                TraceOperationException(e);
                OnFaulted();
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the channel is created and the service answers the ping; any
        /// exception is logged, the proxy is disposed and false is returned.
        /// </summary>
        public async Task<bool> OpenAsync()
        {
            try
            {
                var endpoint = new EndpointAddress(string.Format(BaseUri, m_hostname, m_wcfPort));

                // Sends fail after 30 seconds and opening or closing after 15; message size limits
                // are lifted to Int32.MaxValue so large permit-hit batches are not rejected.
                var basicBinding = new BasicHttpBinding
                {
                    OpenTimeout = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 15),
                    ReceiveTimeout = new TimeSpan(days: 0, hours: 0, minutes: 15, seconds: 0),
                    SendTimeout = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 30),
                    CloseTimeout = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 15),
                    MaxBufferSize = Int32.MaxValue,
                    MaxBufferPoolSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue
                };

                m_pbpClient = ChannelFactory<IMobilePBPService>.CreateChannel(basicBinding, endpoint);

                // Hooked before the ping so that a fault during the first call already reaches
                // OnFaulted.
                ClientChannel.Faulted += this.OnCommunicationObjectFaulted;

                // IMPORTANT: we are performing a ping operation here to make sure the channel is properly established (ChannelFactory.CreateChannel does not throw if it cannot connect) 
                return await m_pbpClient.PingAsync();
            }
            catch (Exception e)
            {
                m_logger.Warning?.Trace(e, $"Exception occurred when trying to create WCF channel for Pay-By-Plate Sync {ServerInfoFormatter.Format(m_hostname, m_wcfPort)}");
                // After this the proxy is disposed and cannot be opened again; a new instance is
                // needed.
                Dispose();
            }

            return false;
        }

        public async Task<bool> PingAsync()
        {
            ThrowInvalidOperationExceptionIfNotOpened();

            try
            {
                return await m_pbpClient.PingAsync();
            }
            catch (Exception e)
            {
                TraceOperationException(e);
                OnFaulted();
                throw;
            }
        }

        private void ThrowInvalidOperationExceptionIfNotOpened()
        {
            if (m_pbpClient == null)
            {
                throw new InvalidOperationException("Pay-By-Plate proxy has not been opened");
            }
        }
        private void TraceOperationException(Exception e)
        {
            m_logger.Debug?.Trace(e, $"Pay-By-Plate WCF client exception: {(ServerInfoFormatter.Format(m_hostname, m_wcfPort))}");
        }

        #endregion
    }
}
