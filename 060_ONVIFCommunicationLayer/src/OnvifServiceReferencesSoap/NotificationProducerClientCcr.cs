/*
 * Wraps the notification-producer SOAP operations Subscribe and GetCurrentMessage as CCR
 * port-based calls on a given dispatcher queue. Each public method creates a result port,
 * schedules a task that passes the request, the port and a private iterator to
 * CcrHelpers.InvokeWithRetry, and returns the port at once. The caller then receives either the
 * response or an Exception on that port. Both iterators share the one channel factory built in the
 * constructor, open a new channel on each run, wait for the asynchronous Begin/End pair through
 * Arbiter.Choice, and close the channel before finishing. Dispose closes that shared factory, so
 * it must come after all calls have been started.
 */
using System;
using Microsoft.Ccr.Core;
using OnvifServicesSoap;
using OnvifServicesSoap.OnvifServiceReferencesSoap;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesSoap
{
    public class NotificationProducerClientCcr : IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call, whichever path made it, so a later Dispose or the
        /// finalizer does nothing more.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Read only once, when the constructor builds the channel factory; assigning a new value
        /// later does not change the endpoint or credentials used by calls.
        /// </summary>
        public OnvifConnectParams ConnectParams { get; set; }
        public String ServiceAddress { get; set; }
        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Built once and shared by every call; each operation creates its own channel from it.
        /// </summary>
        private System.ServiceModel.ChannelFactory<NotificationProducerChannel> NotificationProducerChannelFactory { get; set; }

       
        /// <summary>
        /// useWSAddressing is passed straight to the factory builder and defaults to false.
        /// </summary>
        public NotificationProducerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            NotificationProducerChannelFactory = ONVIFCommunicationLayer.ServiceWrappers.ClientBuilder.BuildChannelFactory<NotificationProducerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #region IDisposable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The factory is closed only on an explicit Dispose (disposing is true); the finalizer
        /// path leaves it alone.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (NotificationProducerChannelFactory != null)
                        NotificationProducerChannelFactory.Close();


                }
            }
            m_disposed = true;
        }

        ~NotificationProducerClientCcr()
        {
            Dispose(false);
        }
        #endregion


        #region Subscribe
        /// <summary>
        /// Returns before any network traffic happens; the result arrives later as exactly one of
        /// the two port types.
        /// </summary>
        public PortSet<SubscribeResponse1, Exception> SubscribeCcr(SubscribeRequest request)
        {
            var resultPort = new PortSet<SubscribeResponse1, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                delegate()
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, SubscribeCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }
        /// <summary>
        /// Runs as a CCR iterator: the yield suspends it without blocking a thread until the
        /// asynchronous call completes with either a response or an exception.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> SubscribeCcrInternal(SubscribeRequest request, PortSet<SubscribeResponse1, Exception> resultPort)
        {
            #region local function variables
            // A new channel per run means a run that follows a failed one does not reuse a faulted
            // channel.
            var serviceChannel = NotificationProducerChannelFactory.CreateChannel();
            var failed = false;
            #endregion

            // FromIAsyncResult posts the EndSubscribe result, or the exception it throws, to an
            // internal port; Choice runs exactly one of the two handlers below for the first
            // message.
            yield return Arbiter.Choice(
                //Begin call
                Arbiter.FromIAsyncResult(callback => ((NotificationProducer)serviceChannel).BeginSubscribe(request, callback, null), asyncResult => ((NotificationProducer)serviceChannel).EndSubscribe(asyncResult)),
                //Success
                delegate(SubscribeResponse1 response)
                {
                    resultPort.Post(response);
                },
                //Failure
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            // Reached on both outcomes, so the channel is closed before any exception is thrown
            // below.
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            //failed at some point, throw exception to abort the retry loop.
            if (failed)
                throw new Exception("Failure in task.");
        }
        #endregion 

        #region GetCurrentMessage
        /// <summary>
        /// Same pattern as SubscribeCcr, for GetCurrentMessage.
        /// </summary>
        public PortSet<GetCurrentMessageResponse1, Exception> GetCurrentMessageCcr(GetCurrentMessageRequest request)
        {
            var resultPort = new PortSet<GetCurrentMessageResponse1, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(
                delegate()
                {
                    return CcrHelpers.InvokeWithRetry(request, resultPort, GetCurrentMessageCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }
        /// <summary>
        /// Mirrors SubscribeCcrInternal; the failure is posted to resultPort before the exception
        /// below, so the caller sees it even though the task stops.
        /// </summary>
        private System.Collections.Generic.IEnumerator<ITask> GetCurrentMessageCcrInternal(GetCurrentMessageRequest request, PortSet<GetCurrentMessageResponse1, Exception> resultPort)
        {
            #region local function variables
            var serviceChannel = NotificationProducerChannelFactory.CreateChannel();
            var failed = false;
            #endregion

            yield return Arbiter.Choice(
                //Begin call
                Arbiter.FromIAsyncResult(callback => ((NotificationProducer)serviceChannel).BeginGetCurrentMessage(request, callback, null), asyncResult => ((NotificationProducer)serviceChannel).EndGetCurrentMessage(asyncResult)),
                //Success
                delegate(GetCurrentMessageResponse1 response)
                {
                    resultPort.Post(response);
                },
                //Failure
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                });
            CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            //failed at some point, throw exception to abort the retry loop.
            if (failed)
                throw new Exception("Failure in task.");
        }
        #endregion
    }
}
