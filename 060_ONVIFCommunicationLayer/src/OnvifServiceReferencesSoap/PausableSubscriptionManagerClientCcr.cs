/*
 * Wraps four operations of a pausable subscription manager service (Renew, Unsubscribe,
 * PauseSubscription and ResumeSubscription) as CCR calls. Each call returns a PortSet at once and
 * later receives either the response or an Exception. The constructor builds one channel factory
 * from the connection parameters and address, and every call shares it until Dispose closes it.
 * Each public method activates a SafeIterativeTask on the stored DispatcherQueue, which passes the
 * request, the result port and the matching private iterator to CcrHelpers.InvokeWithRetry. Each
 * iterator opens a channel from the factory and stops if that fails; otherwise it yields a
 * TransactionCcr built around the Begin/End pair and then closes the channel.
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
    public class PausableSubscriptionManagerClientCcr : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose call so that later calls skip closing the factory a second
        /// time.
        /// </summary>
        private bool m_disposed;

        public OnvifConnectParams ConnectParams { get; set; }
        public String ServiceAddress { get; set; }
        /// <summary>
        /// The queue that runs every operation's task; it is fixed at construction and never
        /// replaced.
        /// </summary>
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Built once in the constructor and used by every operation to open a fresh channel per
        /// call.
        /// </summary>
        private ChannelFactory<PausableSubscriptionManagerChannel> PausableSubscriptionManagerChannelFactory { get; set; }

        public PausableSubscriptionManagerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, String serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;

            // Building the factory here means a bad address or bad parameters surface when the
            // object is constructed, not at the first call.
            PausableSubscriptionManagerChannelFactory = ClientBuilder.BuildChannelFactory<PausableSubscriptionManagerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is true when Dispose is called from code and false when called from
        /// the finalizer. The factory is closed only in the first case, so the finalizer never
        /// touches it.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (PausableSubscriptionManagerChannelFactory != null)
                        PausableSubscriptionManagerChannelFactory.Close();
                }
            }

            // Set on every path, so a second Dispose or the later finalizer does nothing.
            m_disposed = true;
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization.
        /// </summary>
        ~PausableSubscriptionManagerClientCcr()
        {
            Dispose(false);
        }

		/// <summary>
		/// Returns the port before any network work happens. The caller must receive on the port to
		/// get either a RenewResponse1 or an Exception.
		/// </summary>
		public PortSet<RenewResponse1, Exception> RenewCcr(RenewRequest request)
        {
            // A new port for each call, so concurrent Renew calls never share results.
            PortSet<RenewResponse1, Exception> resultPort = new PortSet<RenewResponse1, Exception>();

            // The iterator is not started here. It is queued on DispatcherQueue inside a
            // SafeIterativeTask, and CcrHelpers.InvokeWithRetry receives RenewCcrInternal as the
            // work to run.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => 
                    CcrHelpers.InvokeWithRetry<RenewRequest, RenewResponse1>(request, resultPort, RenewCcrInternal, DispatcherQueue)
                )
            );

            return resultPort;
        }

        /// <summary>
        /// Reports all outcomes through resultPort rather than by throwing. Opening the channel,
        /// yielding the transaction and closing the channel must happen in that order.
        /// </summary>
        private IEnumerator<ITask> RenewCcrInternal(RenewRequest request, PortSet<RenewResponse1, Exception> resultPort)
        {
            // Raised by the failure callback passed to GetServiceChannel; after the channel is
            // requested, it decides whether to go on.
            bool failed = false;
            // Failures while getting the channel come back through the callback. The callback
            // posts the exception to the caller's port and marks the attempt as failed.
            PausableSubscriptionManagerChannel serviceChannel = ClientBuilder.GetServiceChannel(PausableSubscriptionManagerChannelFactory, ConnectParams, ServiceAddress,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                });

            // A null channel also ends the attempt, with its own NullReferenceException posted to
            // the port.
            if (serviceChannel == null)
            {
                resultPort.Post(new NullReferenceException("Service channel cannot be null"));
                failed = true;
            }

            // Either failure path stops here, before any request is sent or any channel is closed.
            if (failed)
                yield break;

            // Wraps BeginRenew as a function of the callback so that TransactionCcr chooses when
            // to start the call. The Begin/End pair is reached through a cast to
            // PausableSubscriptionManager.
            Action<AsyncCallback> transactionFactory =
                callback => ((PausableSubscriptionManager)serviceChannel).BeginRenew(request, callback, null);

            // A successful EndRenew result goes to resultPort.Post, and a failure goes to the
            // lambda that posts the exception. The request's text and a new object complete the
            // arguments.
            yield return new TransactionCcr<RenewResponse1, Exception, object>(
                resultPort.Post,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                },
                transactionFactory,
                ((PausableSubscriptionManager)serviceChannel).EndRenew,
                request.ToString(),
                new Object());

            // Reached only when the iterator is resumed after the yielded TransactionCcr, so the
            // channel stays open while the call is in flight.
            serviceChannel.Close();
        }

		/// <summary>
		/// Same pattern as RenewCcr. It returns a port for an UnsubscribeResponse1 or an Exception,
		/// and UnsubscribeCcrInternal runs later on DispatcherQueue.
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
        /// Same steps as RenewCcrInternal with BeginUnsubscribe and EndUnsubscribe: get a channel,
        /// stop on failure, yield the transaction, then close the channel.
        /// </summary>
        private IEnumerator<ITask> UnsubscribeCcrInternal(UnsubscribeRequest request, PortSet<UnsubscribeResponse1, Exception> resultPort)
        {
            bool failed = false;
            PausableSubscriptionManagerChannel serviceChannel = ClientBuilder.GetServiceChannel(PausableSubscriptionManagerChannelFactory, ConnectParams, ServiceAddress,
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
                callback => ((PausableSubscriptionManager)serviceChannel).BeginUnsubscribe(request, callback, null);

            yield return new TransactionCcr<UnsubscribeResponse1, Exception, object>(
                resultPort.Post,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                },
                transactionFactory,
                ((PausableSubscriptionManager)serviceChannel).EndUnsubscribe,
                request.ToString(),
                new Object());

            serviceChannel.Close();
        }

		/// <summary>
		/// Returns a port for a PauseSubscriptionResponse1 or an Exception. The work is queued
		/// through CcrHelpers.InvokeWithRetry with PauseSubscriptionCcrInternal.
		/// </summary>
		public PortSet<PauseSubscriptionResponse1, Exception> PauseSubscriptionCcr(PauseSubscriptionRequest request)
        {
            PortSet<PauseSubscriptionResponse1, Exception> resultPort = new PortSet<PauseSubscriptionResponse1, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => 
                    CcrHelpers.InvokeWithRetry<PauseSubscriptionRequest, PauseSubscriptionResponse1>(request, resultPort, PauseSubscriptionCcrInternal, DispatcherQueue)
                )
            );

            return resultPort;
        }

        /// <summary>
        /// Uses a channel from the shared factory to send one pause request through
        /// BeginPauseSubscription and EndPauseSubscription. A failure to obtain the channel ends it
        /// before sending.
        /// </summary>
        private IEnumerator<ITask> PauseSubscriptionCcrInternal(PauseSubscriptionRequest request, PortSet<PauseSubscriptionResponse1, Exception> resultPort)
        {
            bool failed = false;
            PausableSubscriptionManagerChannel serviceChannel = ClientBuilder.GetServiceChannel(PausableSubscriptionManagerChannelFactory, ConnectParams, ServiceAddress,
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
                callback => ((PausableSubscriptionManager)serviceChannel).BeginPauseSubscription(request, callback, null);

            yield return new TransactionCcr<PauseSubscriptionResponse1, Exception, object>(
                resultPort.Post,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                },
                transactionFactory,
                ((PausableSubscriptionManager)serviceChannel).EndPauseSubscription,
                request.ToString(),
                new Object());

            serviceChannel.Close();
        }

		/// <summary>
		/// Returns a port for a ResumeSubscriptionResponse1 or an Exception. The work is queued
		/// through CcrHelpers.InvokeWithRetry with ResumeSubscriptionCcrInternal.
		/// </summary>
		public PortSet<ResumeSubscriptionResponse1, Exception> ResumeSubscriptionCcr(ResumeSubscriptionRequest request)
        {
            PortSet<ResumeSubscriptionResponse1, Exception> resultPort = new PortSet<ResumeSubscriptionResponse1, Exception>();

            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask(() => 
                    CcrHelpers.InvokeWithRetry<ResumeSubscriptionRequest, ResumeSubscriptionResponse1>(request, resultPort, ResumeSubscriptionCcrInternal, DispatcherQueue)
                )
            );

            return resultPort;
        }

        /// <summary>
        /// Sends one resume request through BeginResumeSubscription and EndResumeSubscription on a
        /// per-call channel. It follows the same failure handling as the other iterators.
        /// </summary>
        private IEnumerator<ITask> ResumeSubscriptionCcrInternal(ResumeSubscriptionRequest request, PortSet<ResumeSubscriptionResponse1, Exception> resultPort)
        {
            bool failed = false;
            PausableSubscriptionManagerChannel serviceChannel = ClientBuilder.GetServiceChannel(PausableSubscriptionManagerChannelFactory, ConnectParams, ServiceAddress,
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
                callback => ((PausableSubscriptionManager)serviceChannel).BeginResumeSubscription(request, callback, null);

            yield return new TransactionCcr<ResumeSubscriptionResponse1, Exception, object>(
                resultPort.Post,
                failureException =>
                {
                    resultPort.Post(failureException);
                    failed = true;
                },
                transactionFactory,
                ((PausableSubscriptionManager)serviceChannel).EndResumeSubscription,
                request.ToString(),
                new Object());

            // As in the other iterators, the channel is closed only after the yielded transaction
            // resumes the iterator.
            serviceChannel.Close();
        }
    }
}
