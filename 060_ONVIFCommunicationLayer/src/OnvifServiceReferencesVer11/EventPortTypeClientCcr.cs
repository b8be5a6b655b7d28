/*
 * Wraps the ONVIF event service's asynchronous Begin operations as CCR calls that report through a
 * PortSet of response or Exception. Each public method creates a result port, schedules a
 * SafeIterativeTask on the DispatcherQueue that hands the request, the port and its private
 * iterator to CcrHelpers.InvokeWithRetry, and returns the port right away. Each iterator gets a
 * channel from CreateChannel and starts the operation through PopulateCcrTask. It then forwards
 * the response or exception to the result port and closes the channel in finally. The channel
 * factory is built in the constructor and closed by Dispose.
 */
using System;
using System.Collections.Generic;
using Microsoft.Ccr.Core;
using ONVIFCommunicationLayer.ServiceWrappers;
using OnvifServicesVer11.OnvifServiceReferencesVer11;
using UnitDriverBase;

namespace ONVIFCommunicationLayer.OnvifServiceReferencesVer11
{  
    public partial class EventPortTypeClientCcr : IDisposable
    {
        /// <summary>
        /// Set on the first Dispose call, so a later call skips closing the factory again.
        /// </summary>
        private bool m_disposed;

        public OnvifConnectParams ConnectParams { get; set; }

        public string ServiceAddress { get; set; }

        private DispatcherQueue DispatcherQueue { get; set; }

        private System.ServiceModel.ChannelFactory<EventPortTypeChannel> EventPortTypeChannelFactory { get; set; }

        public EventPortTypeClientCcr(DispatcherQueue dispatcherQueue, OnvifConnectParams connectParams, string serviceAddress, bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // The factory is built once per client instance and is the object Dispose closes;
            // useWSAddressing defaults to false and is only passed through to ClientBuilder.
            EventPortTypeChannelFactory = ClientBuilder.BuildChannelFactory<EventPortTypeChannel>(ConnectParams, ServiceAddress, useWSAddressing);
        }

        public void Dispose()
        {
            Dispose(true);
            // After an explicit Dispose, suppressing finalization keeps the finalizer from running
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                // The factory is closed only on the explicit Dispose path; from the finalizer
                // disposing is false and nothing is closed.
                if (disposing && EventPortTypeChannelFactory != null)
                {
                    EventPortTypeChannelFactory.Close();
                }
            }
            m_disposed = true;
        }

        ~EventPortTypeClientCcr()
        {
            Dispose(false);
        }

        public PortSet<CreatePullPointSubscriptionResponse, Exception> CreatePullPointSubscriptionCcr(CreatePullPointSubscriptionRequest request)
        {
            PortSet<CreatePullPointSubscriptionResponse, Exception> resultPort = new PortSet<CreatePullPointSubscriptionResponse, Exception>();
            // The lambda defers the InvokeWithRetry call until the dispatcher runs the task, so
            // the caller gets the port before any network work starts and must receive either a
            // response or an Exception from it.
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<CreatePullPointSubscriptionRequest, CreatePullPointSubscriptionResponse>(request, resultPort,
                   CreatePullPointSubscriptionCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        private IEnumerator<ITask> CreatePullPointSubscriptionCcrInternal(CreatePullPointSubscriptionRequest request, PortSet<CreatePullPointSubscriptionResponse, Exception> resultPort)
        {
            // Either failure handler sets failed, but the check below sees it only if the first
            // handler ran before PopulateCcrTask returned; the exception is then already on
            // resultPort and there is no response to wait for.
            bool failed = false;
            EventPortTypeChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<CreatePullPointSubscriptionResponse, Exception> responsePort = serviceChannel.PopulateCcrTask<IAsyncResult, CreatePullPointSubscriptionResponse>(
                    delegate(AsyncCallback callback) 
                    { 
                        return ((EventPortType)(serviceChannel)).BeginCreatePullPointSubscription(request, callback, null); 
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
                // Choice takes exactly one message from responsePort: a response is posted to
                // resultPort unchanged, an exception is re-posted there, and the iterator then
                // resumes and ends.
                yield return Arbiter.Choice(responsePort, resultPort.Post,
                    delegate(Exception failureException) 
                    { 
                        resultPort.Post(failureException);
                        failed = true;
                    });
            }
            finally
            {
                // finally runs whether the iterator ends after the Choice, exits through yield
                // break or is disposed, so the channel created for this run is closed on every
                // path.
                CloseProxy((System.ServiceModel.Channels.IChannel)serviceChannel);
            }            
        }

        public PortSet<GetEventPropertiesResponse, Exception> GetEventPropertiesCcr(GetEventPropertiesRequest request)
        {
            PortSet<GetEventPropertiesResponse, Exception> resultPort = new PortSet<GetEventPropertiesResponse, Exception>();
            Arbiter.Activate(DispatcherQueue, new SafeIterativeTask(() => CcrHelpers.InvokeWithRetry<GetEventPropertiesRequest, GetEventPropertiesResponse>(request, resultPort,
                   GetEventPropertiesCcrInternal, DispatcherQueue)));
            return resultPort;
        }
        /// <summary>
        /// Same sequence as CreatePullPointSubscriptionCcrInternal: a channel per run, early exit
        /// when the Begin step fails before returning, one Choice that forwards the outcome, and
        /// the channel closed in finally.
        /// </summary>
        private IEnumerator<ITask> GetEventPropertiesCcrInternal(GetEventPropertiesRequest request, PortSet<GetEventPropertiesResponse, Exception> resultPort)
        {
            bool failed = false;
            EventPortTypeChannel serviceChannel = CreateChannel();
            try
            {
                PortSet<GetEventPropertiesResponse, Exception> responsePort = serviceChannel.PopulateCcrTask<IAsyncResult, GetEventPropertiesResponse>(
                    delegate(AsyncCallback callback) 
                    { 
                        return ((EventPortType)(serviceChannel)).BeginGetEventProperties(request, callback, null); 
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
