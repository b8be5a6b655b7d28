/*
 * Wraps the Renew, Unsubscribe, PauseSubscription and ResumeSubscription operations of a pausable
 * subscription manager service as CCR calls that report their outcome through ports. Each public
 * method creates a result port, schedules an iterator task on the dispatcher queue given to the
 * constructor, and returns the port at once; a response or an exception is posted to it later.
 * That task wraps the request in its message type and hands it, with the port and a matching
 * private iterator, to CcrHelpers.InvokeWithRetry. Each private iterator opens its own channel
 * from the one factory built in the constructor, starts the asynchronous Begin call, then closes
 * or aborts that channel. Dispose closes the shared factory, so calls started after it cannot
 * create channels.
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
    public class PausableSubscriptionManagerClientCcr : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call on either path, so a repeated Dispose does not try to
        /// close the factory again.
        /// </summary>
        bool m_disposed = false;

        #region Properties

        /// <summary>
        /// Read only by the constructor when building the factory; assigning it later does not
        /// change how or where calls are sent.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        
        public string ServiceAddress { get; set; }

        /// <summary>
        /// Every public method schedules its iterator task here, and the same queue is passed on to
        /// CcrHelpers.InvokeWithRetry.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }

        /// <summary>
        /// Shared by all calls of this instance; the private iterators create a short-lived channel
        /// from it for each exchange instead of keeping one open.
        /// </summary>
        private ChannelFactory<PausableSubscriptionManagerChannel> PausableSubscriptionManagerChannelFactory { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the PausableSubscriptionManagerClientCcr class.
        /// </summary>
        /// <param name="dispatcherQueue">Dispatcher queue which will be used to schedule CCR task.</param>
        /// <param name="connectParams">The ONVIF connect parameters to use.</param>
        /// <param name="serviceAddress">The service address to use for creation ONVIF SOAP request.</param>
        /// <param name="useWSAddressing">Indicates if we should use WS-Addressing or ONVIF headers.</param>
        public PausableSubscriptionManagerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;

            // The factory is built once, from the values stored above; useWSAddressing is passed
            // through to ClientBuilder to choose the header style.
            PausableSubscriptionManagerChannelFactory = ClientBuilder.BuildChannelFactory<PausableSubscriptionManagerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #endregion

        #region IDisposable implementation

        /// <summary>
        /// Implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Once the factory has been closed the finalizer has nothing left to do, so it is
            // suppressed.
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
                // On the finalizer path disposing is false, so the factory is left untouched
                // because it is a managed object that may already have been finalized.
                if (disposing) // If disposing equals true, dispose all managed resources.
                {
                    // Handled managed resources
                    if (PausableSubscriptionManagerChannelFactory != null)
                    {
                        // Close wcf channel factory
                        PausableSubscriptionManagerChannelFactory.Close();
                    }
                }
            }
            m_disposed = true;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~PausableSubscriptionManagerClientCcr()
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
            // The port is returned before any network work starts; the caller must receive on it
            // for either a RenewResponse or an Exception.
            PortSet<RenewResponse, Exception> resultPort = new PortSet<RenewResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        // The Renew body is wrapped in its RenewRequest message, and
                        // RenewCcrInternal is the step that actually sends it.
                        return CcrHelpers.InvokeWithRetry<RenewRequest,RenewResponse>(new RenewRequest(request), resultPort, RenewCcrInternal, DispatcherQueue);
                    }
                )); 
 
            return resultPort;
        }


        /// <summary>
        /// Runs one Renew exchange: it opens a channel, starts BeginRenew, and posts the unwrapped
        /// response or the failure to resultPort.
        /// </summary>
        IEnumerator<ITask> RenewCcrInternal(RenewRequest request, PortSet<RenewResponse, Exception> resultPort)
        {
            // A fresh channel per exchange, so a fault on this call's channel does not carry over
            // to the next one.
            PausableSubscriptionManagerChannel serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            bool failed = false;

            // The channel is cast to the contract interface to reach its Begin method; the two
            // handlers post the outcome to resultPort themselves.
            yield return Arbiter.Choice(
                InvokeAsync.Create<RenewRequest, RenewResponse1>(request, delegate(AsyncCallback callback)
                {
                    ((PausableSubscriptionManager)serviceChannel).BeginRenew(request, callback, null);
                }, delegate(RenewResponse1 result)
                {
                    // A null reply message is posted as a null RenewResponse on the success side,
                    // not as an exception, so receivers must allow for null.
                    resultPort.Post(result == null ? null : result.RenewResponse);
                }, delegate(Exception failureException)
                {
                    resultPort.Post(failureException);

                    // Recorded so the channel is aborted below rather than closed.
                    failed = true;

                })
            );

            // Read only after the yielded choice completes, so it reflects which handler ran. A
            // faulted WCF channel throws when closed, so a failed exchange aborts it and a
            // successful one closes it gracefully.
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
        /// Same exchange pattern as RenewCcrInternal, using BeginUnsubscribe and posting the inner
        /// UnsubscribeResponse.
        /// </summary>
        IEnumerator<ITask> UnsubscribeCcrInternal(UnsubscribeRequest request, PortSet<UnsubscribeResponse, Exception> resultPort)
        {
            PausableSubscriptionManagerChannel serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(
                InvokeAsync.Create<UnsubscribeRequest, UnsubscribeResponse1>(request, delegate(AsyncCallback callback)
                {
                    ((PausableSubscriptionManager)serviceChannel).BeginUnsubscribe(request, callback, null);
                }, delegate(UnsubscribeResponse1 result)
                {
                    // A null reply is posted as a null UnsubscribeResponse, which receivers see as
                    // a success.
                    resultPort.Post(result == null ? null : result.UnsubscribeResponse);
                }, delegate(Exception failureException)
                {
                    resultPort.Post(failureException);

                    failed = true;

                })
            );

            if (failed)
                serviceChannel.Abort();
            else
                serviceChannel.Close();
        }




        /// <summary>
        /// Pauses the subscription.
        /// CCR version.
        /// </summary>
        public PortSet<PauseSubscriptionResponse, Exception> PauseSubscriptionCcr(PauseSubscription request)
        {
            PortSet<PauseSubscriptionResponse, Exception> resultPort = new PortSet<PauseSubscriptionResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        return CcrHelpers.InvokeWithRetry<PauseSubscriptionRequest,PauseSubscriptionResponse>(new PauseSubscriptionRequest(request), resultPort, PauseSubscriptionCcrInternal, DispatcherQueue);
                    }
                )); 
 
            return resultPort;
        }


        /// <summary>
        /// Same exchange pattern, using BeginPauseSubscription; the channel is aborted if the
        /// handler for failures ran.
        /// </summary>
        IEnumerator<ITask> PauseSubscriptionCcrInternal(PauseSubscriptionRequest request, PortSet<PauseSubscriptionResponse, Exception> resultPort)
        {
            PausableSubscriptionManagerChannel serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(
                InvokeAsync.Create<PauseSubscriptionRequest, PauseSubscriptionResponse1>(request, delegate(AsyncCallback callback)
                {
                    ((PausableSubscriptionManager)serviceChannel).BeginPauseSubscription(request, callback, null);
                }, delegate(PauseSubscriptionResponse1 result)
                {
                    // A null reply is posted as a null PauseSubscriptionResponse on the success
                    // side.
                    resultPort.Post(result == null ? null : result.PauseSubscriptionResponse);
                }, delegate(Exception failureException)
                {
                    resultPort.Post(failureException);

                    failed = true;

                })
            );

            if (failed)
                serviceChannel.Abort();
            else
                serviceChannel.Close();
        }



        /// <summary>
        /// Resumes the subscription.
        /// CCR version.
        /// </summary>
        public PortSet<ResumeSubscriptionResponse, Exception> ResumeSubscriptionCcr(ResumeSubscription request)
        {
            PortSet<ResumeSubscriptionResponse, Exception> resultPort = new PortSet<ResumeSubscriptionResponse, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(
                    delegate()
                    {
                        return CcrHelpers.InvokeWithRetry<ResumeSubscriptionRequest,ResumeSubscriptionResponse>(new ResumeSubscriptionRequest(request), resultPort, ResumeSubscriptionCcrInternal, DispatcherQueue);
                    }
                )); 
 
            return resultPort;
        }


        /// <summary>
        /// Same exchange pattern, using BeginResumeSubscription, with its own channel that is
        /// closed or aborted after the outcome is posted.
        /// </summary>
        IEnumerator<ITask> ResumeSubscriptionCcrInternal(ResumeSubscriptionRequest request, PortSet<ResumeSubscriptionResponse, Exception> resultPort)
        {
            PausableSubscriptionManagerChannel serviceChannel = PausableSubscriptionManagerChannelFactory.CreateChannel();
            bool failed = false;

            yield return Arbiter.Choice(
                InvokeAsync.Create<ResumeSubscriptionRequest, ResumeSubscriptionResponse1>(request, delegate(AsyncCallback callback)
                {
                    ((PausableSubscriptionManager)serviceChannel).BeginResumeSubscription(request, callback, null);
                }, delegate(ResumeSubscriptionResponse1 result)
                {
                    // A null reply is posted as a null ResumeSubscriptionResponse rather than as
                    // an Exception.
                    resultPort.Post(result == null ? null : result.ResumeSubscriptionResponse);
                }, delegate(Exception failureException)
                {
                    resultPort.Post(failureException);

                    failed = true;

                })
            );

            if (failed)
                serviceChannel.Abort();
            else
                serviceChannel.Close();
        }
    }
}
