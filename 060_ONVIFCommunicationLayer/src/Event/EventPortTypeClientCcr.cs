using System;
using System.ServiceModel;
using System.Collections.Generic;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Diagnostics;
using System.Runtime.Serialization.Diagnostics;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Security;
using System.ServiceModel.MsmqIntegration;
using System.ServiceModel.PeerResolvers;

using Microsoft.Ccr.Core;

using UnitDriverBase;

namespace ONVIFCommunicationLayer.Event
{
    // Custom non-generated code
    public class EventPortTypeClientCcr : IDisposable
    {
        #region Protected, Private Members

        // Handle for tracking disposal state
        private bool m_disposed;

        // ConnectParams object needed for communication
        public OnvifConnectParams ConnectParams { get; set; }

        // Service address to use for communication
        public string ServiceAddress { get; set; }

        // DispatcherQueue for CCR work
        private DispatcherQueue DispatcherQueue { get; set; }

        // Channel factory used to generate channels created in this client
        private ChannelFactory<OnvifServicesLatest.Event.EventPortTypeChannel> EventPortTypeChannelFactory { get; set; }

        #endregion
        #region Public Constructors


        public EventPortTypeClientCcr(
            DispatcherQueue dispatcherQueue,
            OnvifConnectParams connectParams,
            string serviceAddress,
            ServiceWrappers.ICustomHeaderElements customHeaderElements,
            bool useWSAddressing = false)
        {
            DispatcherQueue = dispatcherQueue;
            ConnectParams = connectParams;
            ServiceAddress = serviceAddress;
            // The factory is built once, from the values assigned just above, so ConnectParams and
            // ServiceAddress must be set before this line. Later changes to those public
            // properties do not reach this factory or the channels it creates.
            EventPortTypeChannelFactory = ServiceWrappers.ClientBuilder.BuildChannelFactory<OnvifServicesLatest.Event.EventPortTypeChannel>(ConnectParams, ServiceAddress, customHeaderElements, useWSAddressing);
        }

        #endregion Public Constructors

        #region Protected, Private Methods

        #region Disposable members

        // Implement IDisposable.
        // Do not make this method virtual.
        // A derived class should not be able to override this method.
        public void Dispose()
        {
            Dispose(true);
            // This object will be cleaned up by the Dispose method.
            // Therefore, you should call GC.SupressFinalize to
            // take this object off the finalization queue
            // and prevent finalization code for this object
            // from executing a second time.
            GC.SuppressFinalize(this);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.m_disposed)
            {
                // If disposing equals true, dispose all managed
                // and unmanaged resources.
                if (disposing)
                {
                    // Dispose managed resources.
                    if (EventPortTypeChannelFactory != null)
                    {
                        // The factory is closed only on the disposing path, because a finalizer
                        // must not touch other managed objects. m_disposed makes a second Dispose
                        // call do nothing.
                        EventPortTypeChannelFactory.Close();
                    }

                    

                }

                // Call the appropriate methods to clean up
                // unmanaged resources here.
                // If disposing is false,
                // only the following code is executed.



                // Note disposing has been done.
                m_disposed = true;

            }
        }

        // Use C# destructor syntax for finalization code.
        // This destructor will run only if the Dispose method
        // does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~EventPortTypeClientCcr()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(disposing=false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }

        #endregion Disposable members


        #region Operations

        // CCRified version of GetServiceCapabilities
        public PortSet<OnvifServicesLatest.Event.GetServiceCapabilitiesResponse, Exception> GetServiceCapabilitiesCcr(
            OnvifServicesLatest.Event.GetServiceCapabilities request)
        {
            var resultPort = new PortSet<OnvifServicesLatest.Event.GetServiceCapabilitiesResponse, Exception>();
            // Activation only queues the task on DispatcherQueue, so this method returns at once
            // and the call runs later on that queue. Failures of the call arrive on the returned
            // port instead of being thrown here.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask
                (() =>
                    {
                        // The message contract is wrapped in its request type and handed to
                        // CcrHelpers.InvokeWithRetry together with the same result port and queue.
                        // Each run of the internal iterator creates its own channel, so no run
                        // reuses the channel of an earlier run.
                        return CcrHelpers.InvokeWithRetry<OnvifServicesLatest.Event.GetServiceCapabilitiesRequest, OnvifServicesLatest.Event.GetServiceCapabilitiesResponse>
                            (
                                new OnvifServicesLatest.Event.GetServiceCapabilitiesRequest(request),
                                resultPort,
                                GetServiceCapabilitiesCcrInternal,
                                DispatcherQueue
                            );
                    }
                )
            );
            return resultPort;
        }

        // Internal call for the retry wrapper for CCR GetServiceCapabilities
        private IEnumerator<ITask> GetServiceCapabilitiesCcrInternal(
            OnvifServicesLatest.Event.GetServiceCapabilitiesRequest request,
            PortSet<OnvifServicesLatest.Event.GetServiceCapabilitiesResponse, Exception> resultPort)
        {
            // A new channel per run keeps a faulted channel from one run out of the next.
            var serviceChannel = EventPortTypeChannelFactory.CreateChannel();
            // Set only by the failure handler below. It is read after the yielded invoke
            // completes, to tell ProcessCommunicationResult which outcome occurred.
            bool failed = false;

            yield return serviceChannel.CcrInvoke<OnvifServicesLatest.Event.GetServiceCapabilitiesRequest, OnvifServicesLatest.Event.GetServiceCapabilitiesResponse1, OnvifServicesLatest.Event.EventPortType>(
                delegate(AsyncCallback callback)
                {
                    // No async state is passed; the request and the port are reached through the
                    // closure.
                    serviceChannel.BeginGetServiceCapabilities(
                        request,
                        callback,
                        null
                    );

                },
                delegate(OnvifServicesLatest.Event.GetServiceCapabilitiesResponse1 result)
                {
                    // A null wrapper is posted as a null response on the success side, not as an
                    // exception, so receivers of the response must allow null.
                    resultPort.Post(result == null ? null : result.GetServiceCapabilitiesResponse);
                },
                delegate(Exception failureException)
                {
                    // The exception is posted in the same handler that sets the flag, so the flag
                    // is true only when an exception went to the port.
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // Runs after the yielded invoke on both the success and the failure path, and receives
            // the channel so it can be handled according to the flag.
            CcrServiceHelpers.ProcessCommunicationResult<EventPortTypeClientCcr>(serviceChannel, failed);

        }

        // CCRified version of CreatePullPointSubscription
        public PortSet<OnvifServicesLatest.Event.CreatePullPointSubscriptionResponse, Exception> CreatePullPointSubscriptionCcr(
            OnvifServicesLatest.Event.CreatePullPointSubscription request)
        {
            var resultPort = new PortSet<OnvifServicesLatest.Event.CreatePullPointSubscriptionResponse, Exception>();
            // Same scheduling as GetServiceCapabilitiesCcr: the port is returned at once and the
            // call runs on DispatcherQueue.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask
                (() =>
                    {
                        return CcrHelpers.InvokeWithRetry<OnvifServicesLatest.Event.CreatePullPointSubscriptionRequest, OnvifServicesLatest.Event.CreatePullPointSubscriptionResponse>
                            (
                                new OnvifServicesLatest.Event.CreatePullPointSubscriptionRequest(request),
                                resultPort,
                                CreatePullPointSubscriptionCcrInternal,
                                DispatcherQueue
                            );
                    }
                )
            );
            return resultPort;
        }

        // Internal call for the retry wrapper for CCR CreatePullPointSubscription
        private IEnumerator<ITask> CreatePullPointSubscriptionCcrInternal(
            OnvifServicesLatest.Event.CreatePullPointSubscriptionRequest request,
            PortSet<OnvifServicesLatest.Event.CreatePullPointSubscriptionResponse, Exception> resultPort)
        {
            // A new channel per run, as in GetServiceCapabilitiesCcrInternal.
            var serviceChannel = EventPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return serviceChannel.CcrInvoke<OnvifServicesLatest.Event.CreatePullPointSubscriptionRequest, OnvifServicesLatest.Event.CreatePullPointSubscriptionResponse1, OnvifServicesLatest.Event.EventPortType>(
                delegate(AsyncCallback callback)
                {
                    serviceChannel.BeginCreatePullPointSubscription(
                        request,
                        callback,
                        null
                    );

                },
                delegate(OnvifServicesLatest.Event.CreatePullPointSubscriptionResponse1 result)
                {
                    // A null wrapper becomes a null response, not an exception.
                    resultPort.Post(result == null ? null : result.CreatePullPointSubscriptionResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // Runs on both outcomes, after the yielded invoke.
            CcrServiceHelpers.ProcessCommunicationResult<EventPortTypeClientCcr>(serviceChannel, failed);

        }

        // CCRified version of GetEventProperties
        public PortSet<OnvifServicesLatest.Event.GetEventPropertiesResponse, Exception> GetEventPropertiesCcr(
            OnvifServicesLatest.Event.GetEventProperties request)
        {
            var resultPort = new PortSet<OnvifServicesLatest.Event.GetEventPropertiesResponse, Exception>();
            // Same scheduling as GetServiceCapabilitiesCcr: the port is returned at once and the
            // call runs on DispatcherQueue.
            Arbiter.Activate(DispatcherQueue,
                new SafeIterativeTask
                (() =>
                    {
                        return CcrHelpers.InvokeWithRetry<OnvifServicesLatest.Event.GetEventPropertiesRequest, OnvifServicesLatest.Event.GetEventPropertiesResponse>
                            (
                                new OnvifServicesLatest.Event.GetEventPropertiesRequest(request),
                                resultPort,
                                GetEventPropertiesCcrInternal,
                                DispatcherQueue
                            );
                    }
                )
            );
            return resultPort;
        }

        // Internal call for the retry wrapper for CCR GetEventProperties
        private IEnumerator<ITask> GetEventPropertiesCcrInternal(
            OnvifServicesLatest.Event.GetEventPropertiesRequest request,
            PortSet<OnvifServicesLatest.Event.GetEventPropertiesResponse, Exception> resultPort)
        {
            // A new channel per run, as in GetServiceCapabilitiesCcrInternal.
            var serviceChannel = EventPortTypeChannelFactory.CreateChannel();
            bool failed = false;

            yield return serviceChannel.CcrInvoke<OnvifServicesLatest.Event.GetEventPropertiesRequest, OnvifServicesLatest.Event.GetEventPropertiesResponse1, OnvifServicesLatest.Event.EventPortType>(
                delegate(AsyncCallback callback)
                {
                    serviceChannel.BeginGetEventProperties(
                        request,
                        callback,
                        null
                    );

                },
                delegate(OnvifServicesLatest.Event.GetEventPropertiesResponse1 result)
                {
                    // A null wrapper becomes a null response, not an exception.
                    resultPort.Post(result == null ? null : result.GetEventPropertiesResponse);
                },
                delegate(Exception failureException)
                {
                    resultPort.Post(failureException);
                    failed = true;
                }
            );

            // Runs on both outcomes, after the yielded invoke.
            CcrServiceHelpers.ProcessCommunicationResult<EventPortTypeClientCcr>(serviceChannel, failed);

        }

        #endregion Operations
        #endregion Protected, Private Methods
    }
}
