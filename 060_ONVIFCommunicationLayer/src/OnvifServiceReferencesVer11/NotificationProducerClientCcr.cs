/*
 * Calls the event producer's Subscribe and GetCurrentMessage operations without blocking, by
 * wrapping the channel's asynchronous Begin/End pairs in CCR iterators. The constructor builds one
 * channel factory that both operations share. Each public Ccr method returns a result port at once
 * and schedules its Internal iterator on the dispatcher queue. The iterator opens a channel, waits
 * for completion, closes the channel, and then posts either the response or an Exception. Dispose
 * closes the shared factory.
 */
using ONVIFCommunicationLayer.ServiceWrappers;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using UnitDriverBase;
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    public class NotificationProducerClientCcr : IDisposable
    {
        /// <summary>
        /// Keeps a second Dispose from closing the factory again.
        /// </summary>
        private bool m_disposed;

        #region Properties

        public OnvifConnectParams ConnectParams { get; set; }
        public string ServiceAddress { get; set; }

        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Lives as long as this client; each call creates its own short-lived channel from it.
        /// </summary>
        private ChannelFactory<NotificationProducerChannel>
            NotificationProducerChannelFactory { get; set; }

        #endregion

        public NotificationProducerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            NotificationProducerChannelFactory =
                ClientBuilder.BuildChannelFactory<NotificationProducerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The factory is closed only when disposing is true; on the finalizer path, disposing is
        /// false, so the object is just marked disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (NotificationProducerChannelFactory != null)
                    {
                        NotificationProducerChannelFactory.Close();
                    }
                }
            }
            m_disposed = true;
        }

        ~NotificationProducerClientCcr()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Creates a subscription in the notification producer.
        /// </summary>        
        /// <param name="request">Onvif SubscribeRequest.</param>
        /// <returns>Onvif SubscribeResponse.</returns>
        public PortSet<SubscribeResponse1, Exception> SubscribeCcr(SubscribeRequest request)
        {
            // Returned before any network work starts; the caller receives either a
            // SubscribeResponse1 or an Exception on it.
            var resultPort = new PortSet<SubscribeResponse1, Exception>();            

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                {
                    // InvokeWithRetry receives the request, the caller's port and the iterator, so
                    // results from SubscribeCcrInternal reach that same port.
                    return CcrHelpers.InvokeWithRetry<SubscribeRequest, SubscribeResponse1>(request, resultPort, SubscribeCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }

        /// <summary>
        /// The Begin and End steps each sit in their own try/catch that records failure in a flag,
        /// because C# forbids yield inside a try that has a catch; the outer try has only a
        /// finally, which allows the yield.
        /// </summary>
        private IEnumerator<ITask> SubscribeCcrInternal(SubscribeRequest request, PortSet<SubscribeResponse1, Exception> resultPort)
        {
            bool failed = false;
            SubscribeResponse1 response = null;
            var serviceChannel = NotificationProducerChannelFactory.CreateChannel();

            try
            {
                IAsyncResult asyncResult = null;
                var asyncResultPort = new PortSet<IAsyncResult, Exception>();
                try
                {
                    // The port's Post method serves as the AsyncCallback, so completion arrives as
                    // an IAsyncResult message.
                    serviceChannel.BeginSubscribe(request, asyncResultPort.Post, null);
                }
                catch (Exception beginException)
                {
                    // A synchronous failure from BeginSubscribe is routed into the same port, so
                    // both failure kinds reach the one Exception branch.
                    asyncResultPort.Post(beginException);
                }

                // Suspends the iterator until one message arrives, and only the matching branch
                // runs.
                yield return Arbiter.Choice(
                    asyncResultPort,
                    (IAsyncResult result) => { asyncResult = result; },
                    delegate (Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    });

                if (failed)
                {
                    yield break;
                }

                try
                {
                    // EndSubscribe throws on a service fault or transport error; that exception
                    // becomes the posted result.
                    response = serviceChannel.EndSubscribe(asyncResult);
                }
                catch (Exception endException)
                {
                    resultPort.Post(endException);
                    failed = true;
                }

                if (failed)
                {
                    yield break;
                }
            }
            finally
            {
                // Also runs after yield break, so the channel is closed on every path; a failure
                // is posted before this close, and a success after it.
                CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            }

            // A call that completes without throwing can still return null; that case is reported
            // as an Exception, so the caller never receives a null response.
            if (response != null)
            {
                resultPort.Post(response);
            }
            else
            {
                resultPort.Post(new Exception(String.Format("{0}Subscribe response empty!", "NotificationProducerClientCcr.cs -> ")));
            }
        }

        /// <summary>
        /// Request for the current status of all Filtered Properties.
        /// </summary>        
        /// <param name="request">Onvif GetCurrentMessageRequest.</param>
        /// <returns>Onvif GetCurrentMessageResponse.</returns>
        public PortSet<GetCurrentMessageResponse1, Exception> GetCurrentMessageCcr(GetCurrentMessageRequest request)
        {
            // Same pattern as SubscribeCcr: the port is returned immediately and filled from the
            // dispatcher queue.
            var resultPort = new PortSet<GetCurrentMessageResponse1, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                {
                    return CcrHelpers.InvokeWithRetry<GetCurrentMessageRequest, GetCurrentMessageResponse1>(request, resultPort, GetCurrentMessageCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }

        /// <summary>
        /// Mirrors SubscribeCcrInternal step for step, using the GetCurrentMessage Begin/End pair
        /// on its own fresh channel.
        /// </summary>
        private IEnumerator<ITask> GetCurrentMessageCcrInternal(GetCurrentMessageRequest request, PortSet<GetCurrentMessageResponse1, Exception> resultPort)
        {
            bool failed = false;
            GetCurrentMessageResponse1 response = null;
            var serviceChannel = NotificationProducerChannelFactory.CreateChannel();

            try
            {
                IAsyncResult asyncResult = null;
                var asyncResultPort = new PortSet<IAsyncResult, Exception>();
                try
                {
                    serviceChannel.BeginGetCurrentMessage(request, asyncResultPort.Post, null);
                }
                catch (Exception beginException)
                {
                    asyncResultPort.Post(beginException);
                }

                yield return Arbiter.Choice(
                    asyncResultPort,
                    (IAsyncResult result) => { asyncResult = result; },
                    delegate (Exception failureException)
                    {
                        resultPort.Post(failureException);
                        failed = true;
                    });

                if (failed)
                {
                    yield break;
                }

                try
                {
                    // Reached only when the Choice took the IAsyncResult branch, so asyncResult is
                    // set here.
                    response = serviceChannel.EndGetCurrentMessage(asyncResult);
                }
                catch (Exception endException)
                {
                    resultPort.Post(endException);
                    failed = true;
                }

                if (failed)
                {
                    yield break;
                }
            }
            finally
            {
                CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            }

            // A null response is turned into an Exception, so a successful post always carries a
            // non-null value.
            if (response != null)
            {
                resultPort.Post(response);
            }
            else
            {
                resultPort.Post(new Exception(String.Format("{0}Get current message response empty!", "NotificationProducerClientCcr.cs -> ")));
            }
        }                
    }
}
