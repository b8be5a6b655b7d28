using OnvifServicesSoap.OnvifServiceReferencesSoap;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesSoap
{
    public class NotificationConsumerClientCcr : IDisposable
    {
        public OnvifConnectParams ConnectParams { get; set; }

        public string ServiceAddress { get; set; }

        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// channelFactory that is used to creata a communication channel for talking with 
        /// a service provider. This channel factory is used in all methods of this class.
        /// </summary>
        private ChannelFactory<OnvifServicesSoap.OnvifServiceReferencesSoap.NotificationConsumerChannel>
            NotificationConsumerChannelFactory { get; set; }

        #region Constructors

        /// <summary>
        /// Initializes the client and builds the channel factory for the service address.
        /// </summary>
        /// <param name="dispatcherQueue">Queue on which the asynchronous requests are run</param>
        /// <param name="connectParams">Security credentials for conecting with Onvif service</param>
        /// <param name="serviceAddress">Url address of service provider</param>
        /// <param name="useWSAddressing">Whether the channel uses WS-Addressing</param>
        public NotificationConsumerClientCcr
            (DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            string serviceAddress,
            bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;

            NotificationConsumerChannelFactory =
                ServiceWrappers.ClientBuilder.BuildChannelFactory<OnvifServicesSoap.OnvifServiceReferencesSoap.NotificationConsumerChannel>
                (ConnectParams, ServiceAddress, useWSAddressing);
        }
        #endregion

        #region Dispose

        private bool m_disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // The factory is closed only on an explicit Dispose. The finalizer path must not
                // touch other managed objects, which may already be finalized.
                if (disposing && NotificationConsumerChannelFactory != null)
                {
                    NotificationConsumerChannelFactory.Close();
                }
            }

            // Set outside the check, so later Dispose calls do nothing.
            m_disposed = true;
        }

        ~NotificationConsumerClientCcr()
        {
            Dispose(false);
        }

        #endregion

        #region 5.11

        /// <summary>
        /// Returns at once, before the request is sent. The caller learns the outcome from the
        /// port: EmptyValue on success, or an Exception on failure.
        /// </summary>
        public PortSet<EmptyValue, Exception> NotifyCcr(Notify1 request)
        {
            var resultPort = new PortSet<EmptyValue, Exception>();

            // The work is queued on the dispatcher and handed to CcrHelpers.InvokeWithRetry, which
            // calls NotifyCcrInternal with the same request and result port.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                () => CcrHelpers.InvokeWithRetry(request, resultPort, NotifyCcrInternal, DispatcherQueue)
            ));

            return resultPort;
        }

        private IEnumerator<ITask> NotifyCcrInternal(Notify1 request, PortSet<EmptyValue, Exception> resultPort)
        {
            // A fresh channel is made on every call, so each attempt runs on its own channel from
            // the shared factory.
            var serviceChannel = NotificationConsumerChannelFactory.CreateChannel();

            // Choice takes whichever outcome arrives first, so only one of the two handlers runs
            // and resultPort gets exactly one message from this attempt.
            yield return Arbiter.Choice(serviceChannel.InvokeAsync(callback => ((NotificationConsumer)serviceChannel).BeginNotify(request, callback, null),
                result =>
                {
                    resultPort.Post(EmptyValue.SharedInstance);
                },
                failureException =>
                {
                    resultPort.Post(failureException);
                }));

            // The attempt has finished, so release this attempt's channel.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
        }

        #endregion
    }
}
