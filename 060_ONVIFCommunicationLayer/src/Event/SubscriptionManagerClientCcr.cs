/*
 * Exposes the Renew and Unsubscribe operations of a subscription manager service as CCR calls that
 * answer on ports. A public method returns its port immediately after scheduling an iterator task
 * on the dispatcher queue; that task passes the wrapped request, the port and a private iterator
 * to CcrHelpers.InvokeWithRetry. Each iterator sends over a channel it creates from the one
 * factory built in the constructor, then closes or aborts it. Unlike the pausable variant, this
 * factory is also built with caller-supplied SOAP header elements.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Microsoft.Ccr.Core;
using OnvifServicesLatest.Event;
using UnitDriverBase;
using ONVIFCommunicationLayer.ServiceWrappers;

namespace ONVIFCommunicationLayer.Event
{
    public class SubscriptionManagerClientCcr : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call on either path, which stops a second call from closing the
        /// factory again.
        /// </summary>
        bool m_disposed = false;

        #region Properties

        /// <summary>
        /// Used only when the constructor builds the factory; changing it afterwards has no effect
        /// on later calls.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        
        public string ServiceAddress { get; set; }

        /// <summary>
        /// Queue that schedules every iterator task of this instance; it is also handed to
        /// CcrHelpers.InvokeWithRetry.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// One factory serves every call; each exchange takes its own channel from it.
        /// </summary>
        private ChannelFactory<SubscriptionManagerChannel> SubscriptionManagerChannelFactory { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the SubscriptionManagerClientCcr class.
        /// </summary>
        /// <param name="dispatcherQueue">Dispatcher queue which will be used to schedule CCR task.</param>
        /// <param name="connectParams">The ONVIF connect parameters to use.</param>
        /// <param name="serviceAddress">The service address to use for creation ONVIF SOAP request.</param>
        /// <param name="customHeaderElements">Header elements which should be in SOAP request header.</param>
        /// <param name="useWSAddressing">Indicates if we should use WS-Addressing or ONVIF headers.</param>
        public SubscriptionManagerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, ICustomHeaderElements customHeaderElements, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;

            // customHeaderElements and useWSAddressing go straight to ClientBuilder, so the header
            // content is fixed for the lifetime of this factory.
            SubscriptionManagerChannelFactory = ClientBuilder.BuildChannelFactory<SubscriptionManagerChannel>(ConnectParams, ServiceAddress, customHeaderElements, useWSAddressing);
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the channel factory when disposing.
        /// </summary>
        /// <param name="disposing"></param>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // The factory is closed only on an explicit Dispose; on the finalizer path it may
                // already have been finalized and is not touched.
                if (disposing) // If disposing equals true, dispose all managed resources.
                {
                    // Handled managed resources
                    if (SubscriptionManagerChannelFactory != null)
                    {
                        // Close wcf channel factory
                        SubscriptionManagerChannelFactory.Close();
                    }
                }
            }
            m_disposed = true;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~SubscriptionManagerClientCcr()
        {
            Dispose(false);
        }


        #endregion

        /// <summary>
        /// Update the expiration time of a subscription.
        /// CCR version.
        /// </summary>
        /// <param name="request">Request object.</param>
        public PortSet<RenewResponse, Exception> RenewCcr(Renew request)
        {
            // Returned without waiting, so the caller must receive on the port for a RenewResponse
            // or an Exception.
            PortSet<RenewResponse, Exception> resultPort = new PortSet<RenewResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The Renew body becomes a RenewRequest message; RenewCcrInternal performs
                        // the send.
                        return CcrHelpers.InvokeWithRetry<RenewRequest,RenewResponse>(new RenewRequest(request), resultPort, RenewCcrInternal, DispatcherQueue);
                    }
                )); 
 
            return resultPort;
        }


        IEnumerator<ITask> RenewCcrInternal(RenewRequest request, PortSet<RenewResponse, Exception> resultPort)
        {
            // Opens a new channel for this exchange only, so a faulted channel is never reused.
            SubscriptionManagerChannel serviceChannel = SubscriptionManagerChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(
                InvokeAsync.Create<RenewRequest, RenewResponse1>(request, delegate(AsyncCallback callback)
                {
                    ((SubscriptionManager)serviceChannel).BeginRenew(request, callback, null);
                }, delegate(RenewResponse1 result)
                {
                    // A null reply arrives as a null RenewResponse on the success side, so
                    // receivers must check for null.
                    resultPort.Post(result == null ? null : result.RenewResponse);
                }, delegate(Exception failureException)
                {
                    resultPort.Post(failureException);

                    // Marks the failure so the channel is aborted below instead of closed.
                    failed = true;

                })
            );

            // Evaluated after the yielded choice completes. Closing a faulted WCF channel throws,
            // so a failed exchange aborts it and a successful one closes it.
            if (failed)
                serviceChannel.Abort();
            else
                serviceChannel.Close();
        }


        /// <summary>
        /// Terminates a subscription.
        /// CCR version.
        /// </summary>
        /// <param name="request">Request object.</param>
        public PortSet<UnsubscribeResponse, Exception> UnsubscribeCcr(Unsubscribe request)
        {
            PortSet<UnsubscribeResponse, Exception> resultPort = new PortSet<UnsubscribeResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        return CcrHelpers.InvokeWithRetry<UnsubscribeRequest,UnsubscribeResponse>(new UnsubscribeRequest(request), resultPort, UnsubscribeCcrInternal, DispatcherQueue);
                    }
                )); 
 
            return resultPort;
        }


        /// <summary>
        /// Same exchange pattern as RenewCcrInternal, calling BeginUnsubscribe and posting the
        /// inner UnsubscribeResponse.
        /// </summary>
        IEnumerator<ITask> UnsubscribeCcrInternal(UnsubscribeRequest request, PortSet<UnsubscribeResponse, Exception> resultPort)
        {
            SubscriptionManagerChannel serviceChannel = SubscriptionManagerChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(
                InvokeAsync.Create<UnsubscribeRequest, UnsubscribeResponse1>(request, delegate(AsyncCallback callback)
                {
                    ((SubscriptionManager)serviceChannel).BeginUnsubscribe(request, callback, null);
                }, delegate(UnsubscribeResponse1 result)
                {
                    // A null reply is posted as a null UnsubscribeResponse, not as an Exception.
                    resultPort.Post(result == null ? null : result.UnsubscribeResponse);
                }, delegate(Exception failureException)
                {
                    resultPort.Post(failureException);

                    failed = true;

                })
            );

            // Failed exchanges abort the channel and successful ones close it, as in
            // RenewCcrInternal.
            if (failed)
                serviceChannel.Abort();
            else
                serviceChannel.Close();
        }
    }
}
