/*
 * Sends notifications to an event consumer endpoint without blocking, by wrapping the channel's
 * asynchronous Begin/End pair in a CCR iterator. The constructor builds one channel factory for
 * the given connect parameters and address. Each NotifyCcr call then schedules a task on the
 * dispatcher queue, which opens a fresh channel from that factory and reports the outcome on the
 * port set it returns. Callers wait on that port for either EmptyValue or an Exception, and
 * Dispose closes the shared factory.
 */
using Microsoft.Ccr.Core;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using ONVIFCommunicationLayer.ServiceWrappers;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{
    public class NotificationConsumerClientCcr : IDisposable
    {
        /// <summary>
        /// Set by the first Dispose so that repeated calls do not close the factory a second time.
        /// </summary>
        private bool m_disposed;

        #region Properties

        public OnvifConnectParams ConnectParams { get; set; }
        public string ServiceAddress { get; set; }

        private DispatcherQueue DispatcherQueue { get; set; }
        /// <summary>
        /// Shared by every call: each notification creates and closes its own channel from it, and
        /// only Dispose closes the factory itself.
        /// </summary>
        private ChannelFactory<NotificationConsumerChannel>
            NotificationConsumerChannelFactory { get; set; }

        #endregion

        public NotificationConsumerClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress,
            bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            NotificationConsumerChannelFactory = ClientBuilder.BuildChannelFactory<NotificationConsumerChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }
    
        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);            
        }

        /// <summary>
        /// Only the explicit Dispose path, with disposing true, touches the factory; the finalizer
        /// passes false and so only marks the object disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if(!m_disposed)
            {
                if(disposing)
                {
                    if (NotificationConsumerChannelFactory != null)
                    {
                        NotificationConsumerChannelFactory.Close();                        
                    }
                }
            }
            m_disposed = true;
        }

        ~NotificationConsumerClientCcr()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Raised via oasis NotificationConsumer interface.
        /// </summary>
        /// <param name="request">Notification.</param>
        public PortSet<EmptyValue, Exception> NotifyCcr(Notify1 request)
        {
            // The port is returned at once, and the outcome is posted to it later from the
            // dispatcher queue.
            var resultPort = new PortSet<EmptyValue, Exception>();            

            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() =>
                {
                    // The iterator method and the caller's result port are both handed to
                    // CcrHelpers.InvokeWithRetry, so whatever NotifyCcrInternal posts lands on the
                    // port this method returned.
                    return CcrHelpers.InvokeWithRetry<Notify1, EmptyValue>(request, resultPort, NotifyCcrInternal, DispatcherQueue);
                }));            

            return resultPort;
        }

        /// <summary>
        /// A C# iterator may not yield inside a try that has a catch, so the catch blocks only post
        /// the error and set failed, and the yield and the exits sit outside them.
        /// </summary>
        private IEnumerator<ITask> NotifyCcrInternal(Notify1 request, PortSet<EmptyValue, Exception> resultPort)
        {
            bool failed = false;
            var serviceChannel = NotificationConsumerChannelFactory.CreateChannel();

            try
            {
                IAsyncResult asyncResult = null;
                var asyncResultPort = new PortSet<IAsyncResult, Exception>();
                try
                {
                    // Passing asyncResultPort.Post as the AsyncCallback makes the channel post its
                    // IAsyncResult into the port when the call completes.
                    serviceChannel.BeginNotify(request, asyncResultPort.Post, null);
                }
                catch (Exception beginException)
                {
                    // An exception thrown synchronously by BeginNotify goes into the same port, so
                    // the Choice below handles both kinds of failure in one place.
                    asyncResultPort.Post(beginException);
                }

                // The iterator suspends here, and only the branch matching the first message to
                // arrive runs.
                yield return Arbiter.Choice(
                    asyncResultPort,
                    (IAsyncResult result) => { asyncResult = result; },
                    delegate(Exception failureException)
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
                    // EndNotify rethrows any fault or transport error of the completed call, which
                    // is then posted as the result.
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
                // Runs on every exit, yield break included, so no channel is left open; on success
                // it runs before the result is posted.
                CcrServiceHelpers.CloseServiceChannel(serviceChannel);
            }
        
            if(request != null)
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
