/*
 * Wraps the ONVIF pull-point subscription service so that pulling messages and setting a
 * synchronization point report through CCR ports. The constructor stores the dispatcher queue and
 * connection details and builds a PullPointSubscriptionChannel factory, which Dispose closes. Each
 * public call creates a PortSet of response or Exception and queues a SafeIterativeTask that
 * passes the request, the port and a private iterator to CcrHelpers.InvokeWithRetry. It then
 * returns the port immediately. Each iterator creates a channel, begins the operation through
 * PopulateCcrTask, forwards the one outcome to the port and closes the channel in finally.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{  
    public partial class PullPointSubscriptionClientCcr : IDisposable
    {
        /// <summary>
        /// Guards Dispose so the factory is closed at most once, however many times Dispose is
        /// called.
        /// </summary>
        private bool m_disposed;

        public OnvifConnectParams ConnectParams { get; set; }

        public string ServiceAddress { get; set; }

        private DispatcherQueue DispatcherQueue { get; set; }

        private System.ServiceModel.ChannelFactory<PullPointSubscriptionChannel> PullPointSubscriptionChannelFactory { get; set; }

        public PullPointSubscriptionClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // Building the factory in the constructor means connection settings are fixed for the
            // life of this instance; changing ConnectParams or ServiceAddress afterwards does not
            // rebuild it.
            PullPointSubscriptionChannelFactory = ClientBuilder.BuildChannelFactory<PullPointSubscriptionChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // Only the explicit Dispose path closes the factory; the finalizer passes false
                // and leaves it untouched.
                if (disposing && PullPointSubscriptionChannelFactory != null)
                {
                    PullPointSubscriptionChannelFactory.Close();
                }
            }
            m_disposed = true;
        }

        ~PullPointSubscriptionClientCcr()
        {
            Dispose(false);
        }

        public PortSet<PullMessagesResponse, Exception> PullMessagesCcr(PullMessagesRequest request)
        {
            PortSet<PullMessagesResponse, Exception> resultPort = new PortSet<PullMessagesResponse, Exception>();
            // The call is only queued here; the returned port later holds either a
            // PullMessagesResponse or an Exception.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<PullMessagesRequest, PullMessagesResponse>(request, resultPort,
                   PullMessagesCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private IEnumerator<ITask> PullMessagesCcrInternal(PullMessagesRequest request, PortSet<PullMessagesResponse, Exception> resultPort)
        {
            // failed is read only by the check after PopulateCcrTask; it is true there only if the
            // Begin step failed before PopulateCcrTask returned.
            bool failed = false;
            PullPointSubscriptionChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<PullMessagesResponse, Exception> responsePort = serviceChannel.PopulateCcrTask<IAsyncResult, PullMessagesResponse>(
                    delegate(AsyncCallback callback) 
                    { 
                        return ((PullPointSubscription)(serviceChannel)).BeginPullMessages(request, callback, null); 
                    },
                    delegate(Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
                // The exception is already on resultPort here, so the iterator stops instead of
                // waiting on responsePort.
                if (failed)
                {
                    yield break;
                }
                // One message is taken from responsePort; a response is posted to resultPort
                // unchanged and an exception is re-posted, after which the iterator ends.
                yield return Arbiter.Choice(responsePort, resultPort.Post,
                    delegate(Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
            }
            finally
            {
                // Runs on every exit path of the iterator, so the channel created for this run is
                // always closed.
                CloseProxy((System.ServiceModel.Channels.IChannel)serviceChannel);
            }            
        }

        public PortSet<SetSynchronizationPointResponse1, Exception> SetSynchronizationPointCcr(SetSynchronizationPointRequest1 request)
        {
            PortSet<SetSynchronizationPointResponse1, Exception> resultPort = new PortSet<SetSynchronizationPointResponse1, Exception>();
            // Uses the numbered SetSynchronizationPointRequest1 and
            // SetSynchronizationPointResponse1 types, so the result port carries that response
            // type.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<SetSynchronizationPointRequest1, SetSynchronizationPointResponse1>(request, resultPort,
                   SetSynchronizationPointCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// Same sequence as PullMessagesCcrInternal, calling BeginSetSynchronizationPoint on the
        /// subscription channel.
        /// </summary>
        private IEnumerator<ITask> SetSynchronizationPointCcrInternal(SetSynchronizationPointRequest1 request, PortSet<SetSynchronizationPointResponse1, Exception> resultPort)
        {
            bool failed = false;
            PullPointSubscriptionChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<SetSynchronizationPointResponse1, Exception> responsePort = serviceChannel.PopulateCcrTask<IAsyncResult, SetSynchronizationPointResponse1>(
                    delegate(AsyncCallback callback) 
                    { 
                        return ((PullPointSubscription)(serviceChannel)).BeginSetSynchronizationPoint(request, callback, null); 
                    },
                    delegate(Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
                if (failed)
                {
                    yield break;
                }
                yield return Arbiter.Choice(responsePort, resultPort.Post,
                    delegate(Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
            }
            finally
            {
                CloseProxy((System.ServiceModel.Channels.IChannel)serviceChannel);
            }            
        }

    }
}
