/*
 * Wraps the Renew and Unsubscribe operations of a subscription manager service as CCR calls. Each
 * call returns a PortSet right away and later receives the response or an Exception. One channel
 * factory is built at construction, shared by both operations and closed by Dispose. Each public
 * method queues a SafeIterativeTask on the stored DispatcherQueue that passes the request, the
 * port and a private iterator to CcrHelpers.InvokeWithRetry. The iterator gets a channel and stops
 * on any failure to obtain it. Otherwise it yields a TransactionCcr around the Begin/End pair and
 * closes the channel afterwards.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesSoap.OnvifServiceReferencesSoap;
using UnitDriverBase;
using ONVIFCommunicationLayer.ServiceWrappers;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesSoap
{
    public class SubscriptionManagerClientCcr : IDisposable
    {
        private bool m_disposed;

        public OnvifConnectParams ConnectParams { get; set; }
        public String ServiceAddress { get; set; }
        private DispatcherQueue DispatcherQueue { get; set; }
        private ChannelFactory<SubscriptionManagerChannel> SubscriptionManagerChannelFactory { get; set; }

        public SubscriptionManagerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, String serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;

            // Built once here, so every later Renew or Unsubscribe opens its channel from this
            // same factory.
            SubscriptionManagerChannelFactory = ClientBuilder.BuildChannelFactory<SubscriptionManagerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closes the factory only for an explicit Dispose, never from the finalizer. The flag
        /// makes repeated calls harmless.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (SubscriptionManagerChannelFactory != null)
                        SubscriptionManagerChannelFactory.Close();
                }
            }

            m_disposed = true;
        }

        ~SubscriptionManagerClientCcr()
        {
            Dispose(false);
        }

		/// <summary>
		/// The returned port is new and empty. It is filled only after the queued task runs on
		/// DispatcherQueue.
		/// </summary>
		public PortSet<RenewResponse1, Exception> RenewCcr(RenewRequest request)
        {
            PortSet<RenewResponse1, Exception> resultPort = new PortSet<RenewResponse1, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => 
                    CcrHelpers.InvokeWithRetry<RenewRequest, RenewResponse1>(request, resultPort, RenewCcrInternal, DispatcherQueue)
                )
            );

            return resultPort;
        }

        /// <summary>
        /// Every outcome is posted to resultPort. A failure callback from GetServiceChannel or a
        /// null channel ends the iterator before BeginRenew is called.
        /// </summary>
        private IEnumerator<ITask> RenewCcrInternal(RenewRequest request, PortSet<RenewResponse1, Exception> resultPort)
        {
            bool failed = false;
            SubscriptionManagerChannel serviceChannel = ClientBuilder.GetServiceChannel(SubscriptionManagerChannelFactory, ConnectParams, ServiceAddress,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            if (serviceChannel == null)
            {
                resultPort.Post(new NullReferenceException("Service channel cannot be null"));
                failed = true;
            }

            if (failed)
                yield break;

            // Deferring BeginRenew behind the callback lets TransactionCcr start the call, and
            // EndRenew collects the result. Both are reached through a cast to
            // SubscriptionManager.
            Action<AsyncCallback> transactionFactory =
                callback => ((SubscriptionManager)serviceChannel).BeginRenew(request, callback, null);

            yield return new TransactionCcr<RenewResponse1, Exception, object>(
                resultPort.Post,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                },
                transactionFactory,
                ((SubscriptionManager)serviceChannel).EndRenew,
                request.ToString(),
                new Object());

            // Runs only when the iterator resumes after the transaction, so the channel is not
            // closed while the request is outstanding.
            serviceChannel.Close();
        }

		/// <summary>
		/// Same shape as RenewCcr, but it returns a port for an UnsubscribeResponse1 or an
		/// Exception.
		/// </summary>
		public PortSet<UnsubscribeResponse1, Exception> UnsubscribeCcr(UnsubscribeRequest request)
        {
            PortSet<UnsubscribeResponse1, Exception> resultPort = new PortSet<UnsubscribeResponse1, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => 
                    CcrHelpers.InvokeWithRetry<UnsubscribeRequest, UnsubscribeResponse1>(request, resultPort, UnsubscribeCcrInternal, DispatcherQueue)
                )
            );

            return resultPort;
        }

        /// <summary>
        /// Mirrors RenewCcrInternal with BeginUnsubscribe and EndUnsubscribe. The channel is
        /// obtained, checked, used for one transaction and then closed.
        /// </summary>
        private IEnumerator<ITask> UnsubscribeCcrInternal(UnsubscribeRequest request, PortSet<UnsubscribeResponse1, Exception> resultPort)
        {
            bool failed = false;
            SubscriptionManagerChannel serviceChannel = ClientBuilder.GetServiceChannel(SubscriptionManagerChannelFactory, ConnectParams, ServiceAddress,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            if (serviceChannel == null)
            {
                resultPort.Post(new NullReferenceException("Service channel cannot be null"));
                failed = true;
            }

            if (failed)
                yield break;

            Action<AsyncCallback> transactionFactory =
                callback => ((SubscriptionManager)serviceChannel).BeginUnsubscribe(request, callback, null);

            yield return new TransactionCcr<UnsubscribeResponse1, Exception, object>(
                resultPort.Post,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                },
                transactionFactory,
                ((SubscriptionManager)serviceChannel).EndUnsubscribe,
                request.ToString(),
                new Object());

            serviceChannel.Close();
        }
    }
}
