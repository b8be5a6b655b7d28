/*
 * Talks to a pull-point endpoint without blocking, offering GetMessages, DestroyPullPoint and
 * Notify. Each is a public method that returns a result port at once, paired with a private
 * iterator scheduled on the dispatcher queue through CcrHelpers.InvokeWithRetry. All three
 * iterators share one channel factory built in the constructor. Each creates a fresh channel per
 * call, waits on a Choice for the Begin callback or a Begin-time exception, calls End, and closes
 * the channel in a finally. Only after that close is a value or an Exception posted to the
 * caller's port. Dispose closes the shared factory.
 */
using ONVIFCommunicationLayer.ServiceWrappers;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using UnitDriverBase;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using Microsoft.Ccr.Core;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    public class PullPointClientCcr : IDisposable
    {
        /// <summary>
        /// Stops repeated Dispose calls from closing the factory twice.
        /// </summary>
        private bool m_disposed;

        #region Properties

        public OnvifConnectParams ConnectParams { get; set; }
        public string ServiceAddress { get; set; }

        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Shared by all three operations; channels are created per call, while the factory itself
        /// is closed only by Dispose.
        /// </summary>
        private ChannelFactory<PullPointChannel> PullPointChannelFactory { get; set; }

        #endregion

        public PullPointClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            PullPointChannelFactory = ClientBuilder.BuildChannelFactory<PullPointChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Closing happens only with disposing true; the finalizer path leaves the factory alone
        /// and just sets the flag.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (PullPointChannelFactory != null)
                    {
                        PullPointChannelFactory.Close();
                    }
                }
            }
            m_disposed = true;
        }

        ~PullPointClientCcr()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Pulls message based on the Filter specified during CreatePullPointSubscription.
        /// </summary>
        /// <param name="request">Get Messages Request</param>
        /// <returns>Get Messages Response</returns>
        public PortSet<GetMessagesResponse1, Exception> GetMessagesCcr(GetMessagesRequest request)
        {            
            // Callers wait on this port for a GetMessagesResponse1 or an Exception; it is returned
            // before the request is sent.
            var resultPort = new PortSet<GetMessagesResponse1, Exception>();            

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                {
                    // The iterator and the caller's port are passed together to InvokeWithRetry,
                    // so posts made by GetMessagesCcrInternal arrive on this port.
                    return CcrHelpers.InvokeWithRetry<GetMessagesRequest, GetMessagesResponse1>(request, resultPort, GetMessagesCcrInternal, DispatcherQueue);
                }));
            return resultPort;
        }

        /// <summary>
        /// The catch blocks cannot contain yield in a C# iterator, so they post the error and set
        /// failed; the checks after each step then end the iterator with yield break.
        /// </summary>
        private IEnumerator<ITask> GetMessagesCcrInternal(GetMessagesRequest request, PortSet<GetMessagesResponse1, Exception> resultPort)
        {
            bool failed = false;
            GetMessagesResponse1 response = null;
            var serviceChannel = PullPointChannelFactory.CreateChannel();

            try
            {
                IAsyncResult asyncResult = null;
                var asyncResultPort = new PortSet<IAsyncResult, Exception>();
                try
                {
                    // Using asyncResultPort.Post as the callback turns the call's completion into
                    // an IAsyncResult message on that port.
                    serviceChannel.BeginGetMessages(request, asyncResultPort.Post, null);
                }
                catch (Exception beginException)
                {
                    // An exception thrown by BeginGetMessages itself is posted to the same port,
                    // so the single Choice covers both synchronous and asynchronous failure.
                    asyncResultPort.Post(beginException);
                }

                // Suspends the iterator; whichever message arrives first picks the branch, and
                // only that branch runs.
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
                    // EndGetMessages surfaces any fault or transport error of the completed call
                    // as an exception, which is caught and posted.
                    response = serviceChannel.EndGetMessages(asyncResult);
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
                // Runs after normal completion and after each yield break, so the per-call channel
                // is always closed.
                CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            }

            // A non-throwing call that returns null is still reported as an Exception, so success
            // always carries a response object.
            if (response != null)
            {
                resultPort.Post(response);
            }
            else
            {
                resultPort.Post(new Exception(String.Format("{0}{1}", "PullPointClientCcr.cs -> ", "Get messages response empty!")));
            }
        }        

        /// <summary>
        /// Destroys Pull Point.
        /// </summary>
        /// <param name="request">Destroy Pull Point Request</param>
        /// <returns>Destroy Pull Point Response</returns>
        public PortSet<DestroyPullPointResponse1, Exception> DestroyPullPointCcr(DestroyPullPointRequest request)
        {            
            // Filled later with a DestroyPullPointResponse1 or an Exception.
            var resultPort = new PortSet<DestroyPullPointResponse1, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                {
                    return CcrHelpers.InvokeWithRetry<DestroyPullPointRequest, DestroyPullPointResponse1>(request, resultPort, DestroyPullPointCcrInternal, DispatcherQueue);
                }));                
            return resultPort;
        }

        /// <summary>
        /// Follows the same Begin, Choice, End and close sequence as GetMessagesCcrInternal, on its
        /// own channel.
        /// </summary>
        private IEnumerator<ITask> DestroyPullPointCcrInternal(DestroyPullPointRequest request, PortSet<DestroyPullPointResponse1, Exception> resultPort)
        {
            bool failed = false;
            DestroyPullPointResponse1 response = null;
            var serviceChannel = PullPointChannelFactory.CreateChannel();

            try
            {
                IAsyncResult asyncResult = null;
                var asyncResultPort = new PortSet<IAsyncResult, Exception>();
                try
                {
                    serviceChannel.BeginDestroyPullPoint(request, asyncResultPort.Post, null);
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
                    // Only reached when the Choice delivered an IAsyncResult, so asyncResult is
                    // non-null here.
                    response = serviceChannel.EndDestroyPullPoint(asyncResult);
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
                // Closes this call's channel whether the call succeeded or an error was already
                // posted.
                CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            }

            // A null response is converted into an Exception rather than posted as a value.
            if (response != null)
            {
                resultPort.Post(response);
            }
            else
            {
                resultPort.Post(new Exception(String.Format("{0}{1}", "PullPointClientCcr.cs -> ", "Destroy pull-point empty!")));
            }
        }


        /// <summary>
        /// Notifies a sbuscriber about an event.
        /// </summary>
        /// <param name="request">Notification.</param>
        public PortSet<EmptyValue, Exception> NotifyCcr(Notify1 request)
        {
            // The caller gets EmptyValue or an Exception on this port; it is returned before the
            // notification is sent.
            var resultPort = new PortSet<EmptyValue, Exception>();

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                {
                    // As with the other operations, the caller's port travels with the iterator
                    // into InvokeWithRetry.
                    return CcrHelpers.InvokeWithRetry<Notify1, EmptyValue>(request, resultPort, NotifyCcrInternal, DispatcherQueue);
                }));

            return resultPort;
        }

        /// <summary>
        /// One-way style call: EndNotify returns nothing, so only exceptions from Begin or End can
        /// turn this into a failure.
        /// </summary>
        private IEnumerator<ITask> NotifyCcrInternal(Notify1 request, PortSet<EmptyValue, Exception> resultPort)
        {
            bool failed = false;
            var serviceChannel = PullPointChannelFactory.CreateChannel();

            try
            {
                IAsyncResult asyncResult = null;
                var asyncResultPort = new PortSet<IAsyncResult, Exception>();
                try
                {
                    // Completion is delivered by posting the IAsyncResult into asyncResultPort
                    // through its Post method.
                    serviceChannel.BeginNotify(request, asyncResultPort.Post, null);
                }
                catch (Exception beginException)
                {
                    // A synchronous Begin failure takes the same route as an asynchronous one,
                    // into the Choice's Exception branch.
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
                    // Exceptions from EndNotify, such as service faults, are caught and posted
                    // instead of escaping the iterator.
                    serviceChannel.EndNotify(asyncResult);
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
                // Runs on every exit path, so the channel created for this notification is closed
                // before any success value is posted.
                CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            }

            if (request != null)
            {
                resultPort.Post(EmptyValue.SharedInstance);
            }
            else
            {
                resultPort.Post(new Exception(String.Format("{0}Notify: response empty!", "NotificationConsumerClientCcr.cs -> ")));
            }
        }                
    }
}
